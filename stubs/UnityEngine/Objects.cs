// Engine stand-in: the object model (Object, GameObject, Component, Behaviour, MonoBehaviour).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		static int nextId = 1;
		int id = nextId++;
		string objName = string.Empty;
		internal bool destroyed;

		public string name { get { return this is Component c && !ReferenceEquals(c.gameObject, null) ? c.gameObject.name : objName; } set { if (this is Component c && !ReferenceEquals(c.gameObject, null)) c.gameObject.name = value; else objName = value ?? string.Empty; } }

		internal Object ShallowCopy() { Object o = (Object)MemberwiseClone(); o.id = nextId++; return o; }
		public override int GetHashCode() { return id; }
		public override bool Equals(object other) { return other is Object o ? this == o : (other == null && destroyed); }
		public override string ToString() { return name + " (" + GetType().FullName + ")"; }

		static bool isNull(Object o) { return ReferenceEquals(o, null) || o.destroyed; }
		public static implicit operator bool(Object o) { return !isNull(o); }
		public static bool operator ==(Object a, Object b) { bool an = isNull(a), bn = isNull(b); if (an || bn) return an && bn; return ReferenceEquals(a, b); }
		public static bool operator !=(Object a, Object b) { return !(a == b); }

		public static T Instantiate<T>(T original) where T : Object { return (T)Serialization.Instantiate(original, null, null, null, false); }
		public static T Instantiate<T>(T original, Transform parent) where T : Object { return (T)Serialization.Instantiate(original, parent, null, null, false); }
		public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object { return (T)Serialization.Instantiate(original, parent, null, null, worldPositionStays); }
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object { return (T)Serialization.Instantiate(original, null, position, rotation, false); }
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object { return (T)Serialization.Instantiate(original, parent, position, rotation, false); }
		public static Object Instantiate(Object original) { return Serialization.Instantiate(original, null, null, null, false); }
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return Serialization.Instantiate(original, null, position, rotation, false); }

		public static void Destroy(Object obj) { Destroy(obj, 0f); }
		public static void Destroy(Object obj, float t) { if (!isNull(obj)) PlayerLoop.ScheduleDestroy(obj, t); }
		public static void DestroyImmediate(Object obj) { if (!isNull(obj)) PlayerLoop.DestroyNow(obj); }
		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject ?? (target as Component)?.gameObject;
			if (go != null) go.transform.root.gameObject.keepOnLoad = true;
		}

		public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }
		public static Object FindObjectOfType(Type type) { return FindObjectsOfType(type).FirstOrDefault(); }
		public static T[] FindObjectsOfType<T>() where T : Object { return FindObjectsOfType(typeof(T)).Cast<T>().ToArray(); }
		public static Object[] FindObjectsOfType(Type type)
		{
			List<Object> found = new List<Object>();
			foreach (GameObject go in PlayerLoop.AllObjects())
			{
				if (!go.activeInHierarchy) continue;
				// Asking for Object itself matches here, so only GameObjects are returned and
				// their components are skipped; Unity's FindObjectsOfType for Object returns
				// components as well.
				if (type.IsAssignableFrom(typeof(GameObject))) { found.Add(go); continue; }
				foreach (Component c in go.components)
					if (type.IsInstanceOfType(c) && !c.destroyed && (!(c is Behaviour b) || b.enabled)) found.Add(c);
			}
			return found.ToArray();
		}
	}


	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool activeSelfValue = true;
		internal bool keepOnLoad;
		/// <summary>True for prefab templates: outside every scene, they run no messages.</summary>
		internal bool isTemplate;
		string tagValue = "Untagged";

		public GameObject() : this("New Game Object") { }
		public GameObject(string name) : this(name, new Type[0]) { }
		public GameObject(string name, params Type[] types)
		{
			this.name = name;
			components.Add(new Transform { go = this });
			if (!PlayerLoop.Building) PlayerLoop.Register(this);
			foreach (Type t in types) AddComponent(t);
		}

		public Transform transform { get { return (Transform)components[0]; } }
		public GameObject gameObject { get { return this; } }
		/// <summary>
		/// Any string is taken here, and null becomes Untagged; Unity throws a UnityException when
		/// the tag is not defined in the tag manager.
		/// </summary>
		public string tag { get { return tagValue; } set { tagValue = value ?? "Untagged"; } }
		/// <summary>
		/// Any int is kept here; Unity accepts only layers 0 to 31 and logs an error for other
		/// values.
		/// </summary>
		public int layer { get; set; }
		public bool activeInHierarchy { get { if (destroyed || isTemplate || !activeSelfValue) return false; Transform p = transform.parent; return p == null || p.gameObject.activeInHierarchy; } }

		public void SetActive(bool value)
		{
			if (activeSelfValue == value) return;
			List<Behaviour> before = PlayerLoop.ActiveBehaviours(this);
			activeSelfValue = value;
			if (value) PlayerLoop.Activate(this); else foreach (Behaviour b in before) PlayerLoop.Send(b, "OnDisable");
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component AddComponent(Type type)
		{
			foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true))
				foreach (Type need in new[] { rc.m_Type0, rc.m_Type1, rc.m_Type2 })
					if (need != null && GetComponent(need) == null) AddComponent(need);
			// DisallowMultipleComponent is not checked here, so a second instance of such a type
			// is added; Unity refuses it and logs an error instead.
			Component c = (Component)Activator.CreateInstance(type, true);
			c.go = this;
			Serialization.ApplyDefaults(c);
			components.Add(c);
			if (!PlayerLoop.Building && activeInHierarchy) PlayerLoop.Awaken(c);
			return c;
		}

		public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
		public Component GetComponent(Type type) { foreach (Component c in components) if (!c.destroyed && type.IsInstanceOfType(c)) return c; return null; }
		public Component[] GetComponents(Type type) { return components.Where(c => !c.destroyed && type.IsInstanceOfType(c)).ToArray(); }
		public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }
		public T GetComponentInChildren<T>(bool includeInactive) { return GetComponentsInChildren<T>(includeInactive).FirstOrDefault(); }
		public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) { return GetComponentsInChildren(typeof(T), includeInactive).Cast<T>().ToArray(); }
		public Component[] GetComponentsInChildren(Type type, bool includeInactive)
		{
			List<Component> found = new List<Component>();
			collect(this, type, includeInactive, found);
			return found.ToArray();
		}
		static void collect(GameObject go, Type type, bool includeInactive, List<Component> found)
		{
			if (!includeInactive && !go.activeSelfValue) return;
			found.AddRange(go.GetComponents(type));
			foreach (Transform child in go.transform.children.ToArray()) collect(child.gameObject, type, includeInactive, found);
		}
		/// <summary>
		/// Inactive objects on the way up are searched here too; Unity's GetComponentInParent
		/// without includeInactive looks only at active GameObjects.
		/// </summary>
		public T GetComponentInParent<T>() { for (Transform t = transform; t != null; t = t.parent) { T c = t.gameObject.GetComponent<T>(); if (c != null) return c; } return default(T); }


		/// <summary>Calls the message on every script of this object, as the engine does (tests deliver collisions so).</summary>
		public void SendMessage(string method, object value)
		{
			foreach (Component c in components.ToArray())
				if (!c.destroyed) PlayerLoop.Send(c, method, value);
		}

		public static GameObject Find(string name)
		{
			foreach (GameObject go in PlayerLoop.AllObjects())
				if (go.activeInHierarchy && matchesPath(go, name)) return go;
			return null;
		}
		static bool matchesPath(GameObject go, string path)
		{
			string[] parts = path.TrimStart('/').Split('/');
			Transform t = go.transform;
			for (int i = parts.Length - 1; i >= 0; i--)
			{
				if (t == null || t.name != parts[i]) return false;
				t = t.parent;
			}
			return !path.StartsWith("/") || t == null;
		}
		/// <summary>
		/// An unknown tag only finds nothing here; Unity throws a UnityException for a tag that is
		/// not defined.
		/// </summary>
		public static GameObject FindGameObjectWithTag(string tag) { return PlayerLoop.AllObjects().FirstOrDefault(g => g.activeInHierarchy && g.tag == tag); }
	}

	public class Component : Object
	{
		internal GameObject go;
		internal bool awakeDone, startDone;
		public GameObject gameObject { get { return go; } }
		public Transform transform { get { return go?.transform; } }
		public string tag { get { return go.tag; } set { go.tag = value; } }
		public T GetComponent<T>() { return go.GetComponent<T>(); }
		public Component GetComponent(Type type) { return go.GetComponent(type); }
		public T GetComponentInParent<T>() { return go.GetComponentInParent<T>(); }
		public T GetComponentInChildren<T>() { return go.GetComponentInChildren<T>(); }
		public T GetComponentInChildren<T>(bool includeInactive) { return go.GetComponentInChildren<T>(includeInactive); }
		public T[] GetComponentsInChildren<T>() { return go.GetComponentsInChildren<T>(); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) { return go.GetComponentsInChildren<T>(includeInactive); }
	}

	public class Behaviour : Component
	{
		bool enabledValue = true;
		public bool enabled
		{
			get { return enabledValue; }
			set
			{
				if (enabledValue == value) return;
				enabledValue = value;
				if (PlayerLoop.Building || go == null || !go.activeInHierarchy) return;
				if (value) { if (!awakeDone) PlayerLoop.Awaken(this); else PlayerLoop.Send(this, "OnEnable"); }
				else if (awakeDone) PlayerLoop.Send(this, "OnDisable");
			}
		}
	}

	public class MonoBehaviour : Behaviour
	{
		public Coroutine StartCoroutine(IEnumerator routine) { return PlayerLoop.StartCoroutine(this, routine); }
		public static void print(object message) { Debug.Log(message); }
	}

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class RequireComponent : Attribute
	{
		public Type m_Type0, m_Type1, m_Type2;
		public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
		public RequireComponent(Type requiredComponent, Type requiredComponent2) { m_Type0 = requiredComponent; m_Type1 = requiredComponent2; }
		public RequireComponent(Type requiredComponent, Type requiredComponent2, Type requiredComponent3) { m_Type0 = requiredComponent; m_Type1 = requiredComponent2; m_Type2 = requiredComponent3; }
	}
	[AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
	[AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
	[AttributeUsage(AttributeTargets.Class)] public sealed class DisallowMultipleComponent : Attribute { }
}
