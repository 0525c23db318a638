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
		static bool pointerHeld, pointerDown, pointerUp;
		static Vector2 pointer;

		public static Vector3 mousePosition { get { return new Vector3(pointer.x, pointer.y, 0f); } }
		public static Vector3 acceleration { get; set; }

		public static bool GetMouseButton(int button) { return button == 0 && pointerHeld; }
		public static bool GetMouseButtonDown(int button) { return button == 0 && pointerDown; }
		public static bool GetMouseButtonUp(int button) { return button == 0 && pointerUp; }
		public static bool GetKey(KeyCode key) { return held.Contains(key); }
		public static bool GetKeyDown(KeyCode key) { return down.Contains(key); }
		public static bool GetKeyUp(KeyCode key) { return up.Contains(key); }
		public static float GetAxis(string axisName) { float v; return axes.TryGetValue(axisName, out v) ? v : 0f; }

		/// <summary>Touch 0 follows the pointer: it lasts from the press to the frame of the release.</summary>
		public static int touchCount { get { return pointerHeld || pointerUp ? 1 : 0; } }
		public static Touch GetTouch(int index)
		{
			TouchPhase phase = pointerDown ? TouchPhase.Began : pointerUp ? TouchPhase.Ended : TouchPhase.Stationary;
			return new Touch { fingerId = 0, position = pointer, phase = phase };
		}
		public static Touch[] touches { get { return touchCount > 0 ? new[] { GetTouch(0) } : new Touch[0]; } }

		#region driver
		public static void PointerDown(Vector2 at) { pointer = at; pointerHeld = true; pointerDown = true; }
		public static void PointerUp() { pointerHeld = false; pointerUp = true; }
		public static void PointerMove(Vector2 at) { pointer = at; }
		public static void KeyDown(KeyCode key) { held.Add(key); down.Add(key); }
		public static void KeyUp(KeyCode key) { held.Remove(key); up.Add(key); }
		public static void SetAxis(string axisName, float value) { axes[axisName] = value; }

		internal static bool PointerEdge { get { return pointerDown || pointerUp; } }
		internal static void EndFrame() { down.Clear(); up.Clear(); pointerDown = pointerUp = false; }
		internal static void Reset() { held.Clear(); EndFrame(); axes.Clear(); pointerHeld = false; pointer = Vector2.zero; acceleration = Vector3.zero; }
		#endregion
	}
}
