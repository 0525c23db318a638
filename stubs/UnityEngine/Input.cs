// Engine stand-in: Input, set by the player loop's driver (the start program or a test).
using System.Collections.Generic;

namespace UnityEngine
{
	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public struct Touch
	{
		public int fingerId { get; set; }
		public Vector2 position { get; set; }
		public TouchPhase phase { get; set; }
	}

	public enum KeyCode
	{
		None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
		Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
		A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
		Keypad0 = 256, Keypad1, Keypad2, Keypad3, Keypad4, Keypad5, Keypad6, Keypad7, Keypad8, Keypad9,
		UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276,
		Mouse0 = 323, Mouse1, Mouse2
	}

	public static class Input
	{
		static readonly HashSet<KeyCode> held = new HashSet<KeyCode>(), down = new HashSet<KeyCode>(), up = new HashSet<KeyCode>();
		static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
		/// <summary>A finger on the screen: it stays in the list until the end of the frame it lifts in.</summary>
		class Finger { public int id; public Vector2 position; public bool began, moved, ended; }
		static readonly List<Finger> fingers = new List<Finger>();
		static bool pointerDown, pointerUp;
		static Vector2 pointer;
		static bool pointerHeld { get { return fingers.Exists(f => !f.ended); } }

		public static Vector3 mousePosition { get { return new Vector3(pointer.x, pointer.y, 0f); } }
		public static Vector3 acceleration { get; set; }

		public static bool GetMouseButton(int button) { return button == 0 && pointerHeld; }
		public static bool GetMouseButtonDown(int button) { return button == 0 && pointerDown; }
		public static bool GetMouseButtonUp(int button) { return button == 0 && pointerUp; }
		public static bool GetKey(KeyCode key) { return held.Contains(key); }
		public static bool GetKeyDown(KeyCode key) { return down.Contains(key); }
		public static bool GetKeyUp(KeyCode key) { return up.Contains(key); }
		public static float GetAxis(string axisName) { float v; return axes.TryGetValue(axisName, out v) ? v : 0f; }

		/// <summary>Every finger that is down, and each lifted this frame, in the order they went down.</summary>
		public static int touchCount { get { return fingers.Count; } }
		public static Touch GetTouch(int index)
		{
			Finger f = fingers[index];
			TouchPhase phase = f.ended ? TouchPhase.Ended : f.began ? TouchPhase.Began : f.moved ? TouchPhase.Moved : TouchPhase.Stationary;
			return new Touch { fingerId = f.id, position = f.position, phase = phase };
		}
		public static Touch[] touches { get { Touch[] t = new Touch[touchCount]; for (int i = 0; i < t.Length; i++) t[i] = GetTouch(i); return t; } }

		#region driver
		/// <summary>Puts one more finger down; the mouse button goes down with the first.</summary>
		public static void PointerDown(Vector2 at)
		{
			int id = 0;
			while (fingers.Exists(f => f.id == id && !f.ended)) id++;
			if (!pointerHeld) { pointer = at; pointerDown = true; }
			fingers.Add(new Finger { id = id, position = at, began = true });
		}
		/// <summary>Lifts every finger, and the mouse button.</summary>
		public static void PointerUp() { if (pointerHeld) pointerUp = true; foreach (Finger f in fingers) f.ended = true; }
		/// <summary>Moves the last finger put down; the mouse follows the first finger that is down.</summary>
		public static void PointerMove(Vector2 at)
		{
			Finger last = fingers.FindLast(f => !f.ended);
			if (last == null) return;
			last.moved |= last.position != at;
			last.position = at;
			if (last == fingers.Find(f => !f.ended)) pointer = at;
		}
		public static void KeyDown(KeyCode key) { held.Add(key); down.Add(key); }
		public static void KeyUp(KeyCode key) { held.Remove(key); up.Add(key); }
		public static void SetAxis(string axisName, float value) { axes[axisName] = value; }

		internal static bool PointerEdge { get { return fingers.Exists(f => f.began || f.ended); } }
		internal static void EndFrame()
		{
			down.Clear(); up.Clear(); pointerDown = pointerUp = false;
			fingers.RemoveAll(f => f.ended);
			foreach (Finger f in fingers) f.began = f.moved = false;
		}
		internal static void Reset() { held.Clear(); fingers.Clear(); EndFrame(); axes.Clear(); pointer = Vector2.zero; acceleration = Vector3.zero; }
		#endregion
	}
}
