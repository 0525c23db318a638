// Engine stand-in: the player loop. It runs the scene one frame at a time, sends the messages
// (Awake, OnEnable, Start, FixedUpdate, Update, LateUpdate, OnGUI, OnDisable, OnDestroy), runs
// coroutines and invokes, loads scenes and destroys objects at the end of a frame.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public static class PlayerLoop
	{
		/// <summary>
		/// Every frame advances time by exactly this step, so deltaTime stays constant from frame
		/// to frame, whereas Unity measures how long each real frame took.
		/// </summary>
		public const float FrameTime = 1f / 30f;

		static readonly List<GameObject> roots = new List<GameObject>();
		static readonly List<Coroutine> coroutines = new List<Coroutine>();
		static readonly List<KeyValuePair<Object, float>> destroys = new List<KeyValuePair<Object, float>>();
		static readonly Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();
		static readonly List<AsyncOperation> loads = new List<AsyncOperation>();
		static int building;
		static float fixedAccum;

		/// <summary>True while objects are built from data or copied; they get their messages afterwards.</summary>
		public static bool Building { get { return building > 0; } }
		internal static void BeginBuild() { building++; }
		internal static void EndBuild() { building--; }

		/// <summary>Set by Application.Quit.</summary>
		public static bool QuitRequested { get; internal set; }

		/// <summary>
		/// A fresh start: every object is gone, time and input are reset, the saved preferences are
		/// read again, and the scene (build index 0 when null) loads in the first frame.
		/// </summary>
		public static void Start(string scene = null)
		{
			foreach (GameObject go in roots.ToArray()) DestroyNow(go);
			roots.Clear(); coroutines.Clear(); destroys.Clear(); loads.Clear();
			Time.Reset(); Input.Reset(); fixedAccum = 0f; QuitRequested = false;
			AudioListener.volume = 1f; AudioListener.pause = false;
			PlayerPrefs.Reload();
			SceneData.Reset();
			if (scene == null) SceneManagement.SceneManager.LoadScene(0); else SceneManagement.SceneManager.LoadScene(scene);
			Frame();
		}

		public static void Run(float seconds)
		{
			int frames = Mathf.Max(1, Mathf.RoundToInt(seconds / FrameTime));
			for (int i = 0; i < frames && !QuitRequested; i++) Frame();
		}

		public static void Frame()
		{
			foreach (AsyncOperation op in loads.ToArray()) op.Step();
			SceneManagement.SceneManager.LoadPending();
			Time.Advance(FrameTime);
			RunStarts();

			fixedAccum += Time.deltaTime;
			while (fixedAccum >= Time.fixedDeltaTime - 1e-6f)
			{
				fixedAccum -= Time.fixedDeltaTime;
				Time.inFixedStep = true;
				Broadcast("FixedUpdate");
				Time.inFixedStep = false;
			}
			Broadcast("Update");
			StepCoroutines(Coroutine.Phase.Frame);
			Broadcast("LateUpdate");
			GUI.Drawn.Clear();
			// The engine calls OnGUI once for a press or release event, and once more to repaint.
			if (Input.PointerEdge) { GUI.eventPass = true; Broadcast("OnGUI"); GUI.eventPass = false; }
			// OnGUI gets only this repaint pass, plus one event pass on a pointer press or
			// release; Unity also sends a Layout event before each pass and runs passes for
			// keyboard and other input events.
			Broadcast("OnGUI");
			StepCoroutines(Coroutine.Phase.EndOfFrame);
			RunDestroys();
			Input.EndFrame();
		}

		#region objects
		internal static void Register(GameObject go) { if (!roots.Contains(go)) roots.Add(go); }
		internal static void Unregister(GameObject go) { roots.Remove(go); }
		internal static List<GameObject> Roots { get { return roots; } }

		public static IEnumerable<GameObject> AllObjects()
		{
			List<GameObject> all = new List<GameObject>();
			foreach (GameObject r in roots.ToArray()) addTree(r.transform, all);
			return all;
		}
		static void addTree(Transform t, List<GameObject> all)
		{
			if (t.gameObject.destroyed) return;
			all.Add(t.gameObject);
			foreach (Transform c in t.children.ToArray()) addTree(c, all);
		}
		static IEnumerable<GameObject> tree(GameObject go) { List<GameObject> l = new List<GameObject>(); addTree(go.transform, l); return l; }

		internal static List<Behaviour> ActiveBehaviours(GameObject go)
		{
			List<Behaviour> l = new List<Behaviour>();
			if (go.activeInHierarchy)
				foreach (GameObject g in tree(go))
					if (g.activeInHierarchy) foreach (Component c in g.components) if (c is Behaviour b && b.enabled && b.awakeDone) l.Add(b);
			return l;
		}

		/// <summary>Awake and OnEnable for what has become active in this tree.</summary>
		internal static void Activate(GameObject go)
		{
			if (Building || !go.activeInHierarchy) return;
			foreach (GameObject g in tree(go))
			{
				if (!g.activeInHierarchy) continue;
				foreach (Component c in g.components.ToArray())
				{
					if (c.destroyed) continue;
					if (!c.awakeDone) Awaken(c);
					else if (c is Behaviour b && b.enabled) Send(b, "OnEnable");
				}
			}
		}

		internal static void Awaken(Component c)
		{
			if (c.awakeDone || c.destroyed) return;
			c.awakeDone = true;
			if (c is AudioSource a) a.AutoPlay();
			Send(c, "Awake");
			if (c is Behaviour b && b.enabled && !c.destroyed && c.gameObject.activeInHierarchy) Send(b, "OnEnable");
		}

		static void RunStarts()
		{
			for (int pass = 0; pass < 8; pass++)
			{
				List<Component> todo = new List<Component>();
				foreach (GameObject g in AllObjects())
					if (g.activeInHierarchy)
						foreach (Component c in g.components)
							if (c is MonoBehaviour b && !b.startDone && b.awakeDone && b.enabled) todo.Add(b);
				if (todo.Count == 0) return;
				foreach (Component c in todo)
				{
					if (c.startDone || c.destroyed) continue;
					c.startDone = true;
					Send(c, "Start");
				}
			}
		}

		static void Broadcast(string message)
		{
			foreach (GameObject g in AllObjects())
			{
				if (!g.activeInHierarchy) continue;
				foreach (Component c in g.components.ToArray())
					if (c is MonoBehaviour b && b.startDone && b.enabled && !b.destroyed && g.activeInHierarchy) Send(b, message);
			}
		}

		internal static void ScheduleDestroy(Object obj, float t)
		{
			if (destroys.Any(d => ReferenceEquals(d.Key, obj))) return;
			destroys.Add(new KeyValuePair<Object, float>(obj, Time.time + t));
		}

		static void RunDestroys()
		{
			foreach (var d in destroys.ToArray())
				if (d.Value <= Time.time + 1e-5f) { destroys.Remove(d); if (!d.Key.destroyed) DestroyNow(d.Key); }
		}

		internal static void DestroyNow(Object obj)
		{
			if (obj is Transform tr) { Debug.LogError("Can't destroy Transform component of '" + tr.name + "'."); return; }
			if (obj is GameObject go)
			{
				foreach (Behaviour b in ActiveBehaviours(go)) Send(b, "OnDisable");
				foreach (GameObject g in tree(go).Reverse())
				{
					foreach (Component c in g.components) if (c.awakeDone && !c.destroyed) Send(c, "OnDestroy");
					foreach (Component c in g.components) c.destroyed = true;
					g.destroyed = true;
				}
				Transform t = go.transform;
				if (t.parentValue != null) t.parentValue.children.Remove(t); else roots.Remove(go);
				return;
			}
			if (obj is Component comp)
			{
				if (comp is Behaviour b && b.enabled && b.awakeDone && comp.gameObject.activeInHierarchy) Send(b, "OnDisable");
				if (comp.awakeDone) Send(comp, "OnDestroy");
				comp.destroyed = true;
				comp.gameObject.components.Remove(comp);
				return;
			}
			obj.destroyed = true;
		}
		#endregion

		#region messages
		public static MethodInfo FindMethod(Type type, string name)
		{
			string key = type.FullName + ":" + name;
			MethodInfo found;
			if (methods.TryGetValue(key, out found)) return found;
			for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
			{
				found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.FirstOrDefault(m => m.Name == name && m.GetParameters().Length <= 1 && !m.IsGenericMethod);
				if (found != null) break;
			}
			methods[key] = found;
			return found;
		}

		/// <summary>Calls a message by name, as the engine does; an exception is logged and the frame goes on.</summary>
		public static bool Send(Component c, string message, object value = null)
		{
			if (!(c is MonoBehaviour)) return false;
			MethodInfo m = FindMethod(c.GetType(), message);
			if (m == null) return false;
			try
			{
				object result = m.Invoke(c, m.GetParameters().Length == 1 ? new[] { value } : null);
				if (result is IEnumerator routine) StartCoroutine((MonoBehaviour)c, routine);
			}
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
			catch (ArgumentException e) { Debug.LogException(e); }
			return true;
		}
		#endregion

		#region coroutines and invokes
		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			if (routine == null) return null;
			Coroutine co = new Coroutine(owner, routine);
			coroutines.Add(co);
			co.MoveNext();
			return co;
		}

		static void StepCoroutines(Coroutine.Phase phase)
		{
			foreach (Coroutine c in coroutines.ToArray())
			{
				if (c.Done) { coroutines.Remove(c); continue; }
				if (!c.Owner || !c.Owner.gameObject.activeInHierarchy) { c.Done = true; coroutines.Remove(c); continue; }
				if (c.Ready(phase)) c.MoveNext();
				if (c.Done) coroutines.Remove(c);
			}
		}

		internal static void AddLoad(AsyncOperation op) { loads.Add(op); }
		internal static void RemoveLoad(AsyncOperation op) { loads.Remove(op); }
		#endregion
	}

	public class YieldInstruction { }

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}
	public sealed class WaitForEndOfFrame : YieldInstruction { }

	public sealed class Coroutine : YieldInstruction
	{
		internal enum Phase { Frame, EndOfFrame }
		internal readonly MonoBehaviour Owner;
		internal bool Done;
		readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		object waitFor;
		float resumeAt;
		int startFrame;

		internal Coroutine(MonoBehaviour owner, IEnumerator routine)
		{
			Owner = owner; stack.Push(routine);
		}

		internal bool Ready(Phase phase)
		{
			if (waitFor is WaitForEndOfFrame) return phase == Phase.EndOfFrame;
			if (phase != Phase.Frame) return false;
			if (Time.frameCount <= startFrame) return false;
			if (waitFor is WaitForSeconds) return Time.time + 1e-5f >= resumeAt;
			if (waitFor is Coroutine co) return co.Done;
			if (waitFor is AsyncOperation op) return op.isDone;
			return true;
		}

		internal void MoveNext()
		{
			while (stack.Count > 0)
			{
				IEnumerator top = stack.Peek();
				bool more;
				try { more = top.MoveNext(); }
				catch (Exception e) { Debug.LogException(e); Done = true; return; }
				if (!more) { stack.Pop(); continue; }
				object y = top.Current;
				if (y is IEnumerator nested) { stack.Push(nested); continue; }
				waitFor = y;
				startFrame = Time.frameCount;
				if (y is WaitForSeconds w) { resumeAt = Time.time + w.seconds; startFrame = -1; }
				if (y is WaitForEndOfFrame || y is Coroutine || y is AsyncOperation) startFrame = -1;
				return;
			}
			Done = true;
		}
	}

	public class AsyncOperation : YieldInstruction
	{
		internal Action activate;
		public bool allowSceneActivation { get; set; } = true;
		public bool isDone { get; private set; }
		public float progress { get; private set; }

		internal AsyncOperation(Action activate) { this.activate = activate; if (activate != null) PlayerLoop.AddLoad(this); else { isDone = true; progress = 1f; } }

		internal void Step()
		{
			progress = 0.9f;
			if (!allowSceneActivation) return;
			PlayerLoop.RemoveLoad(this);
			activate();
			progress = 1f;
			isDone = true;
		}
	}

	public static class Time
	{
		static float scaledDelta;
		internal static bool inFixedStep;
		public static float time { get; private set; }
		public static float unscaledTime { get; private set; }
		/// <summary>
		/// This follows the simulated frame clock without time scaling, not wall-clock time as in
		/// Unity, so it stands still within a frame however long the calls take.
		/// </summary>
		public static float realtimeSinceStartup { get { return unscaledTime; } }
		public static float deltaTime { get { return inFixedStep ? fixedDeltaTime : scaledDelta; } }
		public static float fixedDeltaTime { get; set; } = 0.02f;
		public static float timeScale { get; set; } = 1f;
		public static int frameCount { get; private set; }

		internal static void Reset() { time = unscaledTime = scaledDelta = 0f; timeScale = 1f; frameCount = 0; fixedDeltaTime = 0.02f; }
		internal static void Advance(float dt)
		{
			frameCount++;
			unscaledTime += dt;
			scaledDelta = dt * timeScale;
			time += scaledDelta;
		}
	}
}
