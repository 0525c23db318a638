// Engine stand-in: scenes and prefabs built from Assets/scenes.json and Assets/prefabs.json,
// blank placeholders for missing art, Resources, SceneManager, Instantiate's deep copy and the
// serialization defaults.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
	public static class SceneData
	{
		static JArray scenes;
		static JObject prefabs;
		static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();
		static readonly Dictionary<string, Type> types = new Dictionary<string, Type>();
		static int blankCount;
		/// <summary>Fields the data sets to null, as a reference left empty in the editor: they get no blank.</summary>
		static readonly HashSet<KeyValuePair<Component, string>> keptNull = new HashSet<KeyValuePair<Component, string>>();
		static readonly JsonSerializer serializer = JsonSerializer.Create(new JsonSerializerSettings { Converters = { new ValueConverter(), new RefConverter() } });

		static string assetsDir
		{
			get
			{
				foreach (string start in new[] { AppContext.BaseDirectory, Directory.GetCurrentDirectory() })
					for (DirectoryInfo d = new DirectoryInfo(start); d != null; d = d.Parent)
						if (File.Exists(Path.Combine(d.FullName, "Assets", "scenes.json"))) return Path.Combine(d.FullName, "Assets");
				throw new FileNotFoundException("Assets/scenes.json not found");
			}
		}

		static JArray Scenes { get { if (scenes == null) { string dir = assetsDir; scenes = JArray.Parse(File.ReadAllText(Path.Combine(dir, "scenes.json"))); string pf = Path.Combine(dir, "prefabs.json"); prefabs = File.Exists(pf) ? JObject.Parse(File.ReadAllText(pf)) : new JObject(); } return scenes; } }
		static JObject Prefabs { get { if (prefabs == null) { JArray s = Scenes; } return prefabs; } }

		public static string[] SceneNames { get { return Scenes.Select(s => (string)s["name"]).ToArray(); } }

		internal static void Reset() { loaded.Clear(); blankCount = 0; }

		public static Type FindType(string name)
		{
			Type t;
			if (types.TryGetValue(name, out t)) return t;
			try { Assembly.Load("Game"); } catch (Exception) { }
			foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
			{
				t = a.GetType(name) ?? a.GetType("UnityEngine." + name);
				if (t != null) break;
			}
			types[name] = t;
			return t;
		}

		#region building
		class Fill { public Component Target; public JObject Values; public GameObject Root; }

		internal static List<GameObject> BuildScene(int index)
		{
			JArray objects = (JArray)Scenes[index]["objects"] ?? new JArray();
			List<GameObject> built = new List<GameObject>();
			List<Fill> fills = new List<Fill>();
			PlayerLoop.BeginBuild();
			try
			{
				foreach (JObject o in objects) built.Add(build(o, null, fills, null));
				foreach (GameObject go in built) PlayerLoop.Register(go);
				finish(fills, built);
			}
			finally { PlayerLoop.EndBuild(); }
			return built;
		}

		static GameObject buildPrefab(string path)
		{
			JObject data = resolveLike(path);
			if (data == null) return null;
			List<Fill> fills = new List<Fill>();
			PlayerLoop.BeginBuild();
			try
			{
				GameObject go = build(data, null, fills, null);
				go.isTemplate = true;
				if (string.IsNullOrEmpty((string)data["name"])) go.name = path.Split('/').Last();
				finish(fills, new List<GameObject> { go });
				return go;
			}
			finally { PlayerLoop.EndBuild(); }
		}

		static JObject resolveLike(string path)
		{
			JObject data = Prefabs[path] as JObject;
			if (data == null) return null;
			string like = (string)data["like"];
			if (like == null) return data;
			JObject merged = (JObject)resolveLike(like).DeepClone();
			merge(merged, data);
			merged.Remove("like");
			return merged;
		}

		static void merge(JObject target, JObject over)
		{
			foreach (JProperty p in over.Properties())
			{
				if (p.Name == "children" && target["children"] is JArray tc && p.Value is JArray oc)
				{
					foreach (JObject child in oc)
					{
						JObject same = tc.OfType<JObject>().FirstOrDefault(c => (string)c["name"] == (string)child["name"]);
						if (same != null) merge(same, child); else tc.Add(child.DeepClone());
					}
				}
				else if (target[p.Name] is JObject to && p.Value is JObject po) merge(to, po);
				else target[p.Name] = p.Value.DeepClone();
			}
		}

		static GameObject build(JObject data, Transform parent, List<Fill> fills, GameObject root)
		{
			GameObject go = new GameObject((string)data["name"] ?? "GameObject");
			if (root == null) root = go;
			if (data["tag"] != null) go.tag = (string)data["tag"];
			if (data["layer"] != null) go.layer = (int)data["layer"];
			if (data["active"] != null) go.activeSelfValue = (bool)data["active"];
			if (parent != null) { go.transform.parentValue = parent; parent.children.Add(go.transform); }
			if (data["position"] != null) go.transform.localPosition = data["position"].ToObject<Vector3>(serializer);
			if (data["rotation"] != null) go.transform.localEulerAngles = data["rotation"].ToObject<Vector3>(serializer);
			if (data["scale"] != null) go.transform.localScale = data["scale"].ToObject<Vector3>(serializer);
			if (data["components"] is JObject comps)
			{
				foreach (JProperty p in comps.Properties())
				{
					Type t = FindType(p.Name);
					if (t == null) { Debug.LogError("[SceneData]: unknown component type '" + p.Name + "' on '" + go.name + "'"); continue; }
					Component c = go.components.FirstOrDefault(x => x.GetType() == t) ?? go.AddComponent(t);
					if (p.Value is JObject values && values.Count > 0) fills.Add(new Fill { Target = c, Values = values, Root = root });
				}
			}
			if (data["children"] is JArray children)
				foreach (JObject child in children) build(child, go.transform, fills, root);
			return go;
		}

		static void finish(List<Fill> fills, List<GameObject> roots)
		{
			foreach (Fill f in fills) populate(f.Target, f.Values, roots);
			List<Component> all = new List<Component>();
			foreach (GameObject r in roots) all.AddRange(r.GetComponentsInChildren<Component>(true));
			foreach (Component c in all) AddBlanks(c, 0);
			keptNull.RemoveWhere(k => roots.Contains(k.Key.transform.root.gameObject));
		}

		static void populate(Component target, JObject values, List<GameObject> roots)
		{
			foreach (JProperty p in values.Properties())
			{
				MemberInfo m = Serialization.FindMember(target.GetType(), p.Name);
				if (m == null) { Debug.LogError("[SceneData]: " + target.GetType().Name + " has no field '" + p.Name + "'"); continue; }
				Type mt = m is FieldInfo fi ? fi.FieldType : ((PropertyInfo)m).PropertyType;
				object value = convert(p.Value, mt, roots);
				if (p.Value.Type == JTokenType.Null) keptNull.Add(new KeyValuePair<Component, string>(target, p.Name));
				if (m is FieldInfo f) f.SetValue(target, value); else ((PropertyInfo)m).SetValue(target, value);
			}
		}

		static object convert(JToken token, Type type, List<GameObject> roots)
		{
			RefConverter.Roots = roots;
			return token.Type == JTokenType.Null ? null : token.ToObject(type, serializer);
		}

		/// <summary>Reads a reference field: a path (see reference), or an inline asset such as {"length": 2}.</summary>
		class RefConverter : JsonConverter
		{
			[ThreadStatic] internal static List<GameObject> Roots;
			public override bool CanWrite { get { return false; } }
			public override bool CanConvert(Type t) { return typeof(Object).IsAssignableFrom(t); }
			public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer) { throw new NotSupportedException(); }
			public override object ReadJson(JsonReader reader, Type t, object existing, JsonSerializer serializer)
			{
				JToken tok = JToken.Load(reader);
				if (tok.Type == JTokenType.String) return reference((string)tok, t, Roots);
				if (tok is JObject o && !typeof(Component).IsAssignableFrom(t) && t != typeof(GameObject))
				{
					Object asset = (Object)Activator.CreateInstance(t, true);
					foreach (JProperty p in o.Properties())
					{
						MemberInfo m = Serialization.FindMember(t, p.Name);
						if (m is PropertyInfo pi && pi.CanWrite) pi.SetValue(asset, p.Value.ToObject(pi.PropertyType, serializer));
						else if (m is FieldInfo fi) fi.SetValue(asset, p.Value.ToObject(fi.FieldType, serializer));
					}
					return asset;
				}
				return null;
			}
		}

		/// <summary>A path inside the same scene or prefab ("Tutorial", "UI/Button"), or "@path" for a prefab.</summary>
		static object reference(string path, Type type, List<GameObject> roots)
		{
			GameObject target;
			if (path.StartsWith("@"))
			{
				if (!typeof(Component).IsAssignableFrom(type) && type != typeof(GameObject)) return Resources.Load(path.Substring(1), type);
				target = Resources.Load(path.Substring(1)) as GameObject;
			}
			else target = findPath(path, roots);
			if (target == null) { Debug.LogError("[SceneData]: no object '" + path + "' for a " + type.Name); return null; }
			if (type == typeof(GameObject)) return target;
			return target.GetComponent(type);
		}

		static GameObject findPath(string path, List<GameObject> roots)
		{
			string[] parts = path.Split('/');
			foreach (GameObject r in roots)
			{
				if (r.name != parts[0]) continue;
				Transform t = parts.Length == 1 ? r.transform : r.transform.Find(string.Join("/", parts.Skip(1)));
				if (t != null) return t.gameObject;
			}
			foreach (GameObject r in roots)
			{
				if (r.name == path) return r;
				Transform t = r.transform.Find(path);
				if (t != null) return t.gameObject;
				foreach (Transform d in r.GetComponentsInChildren<Transform>(true)) if (d.name == path) return d.gameObject;
			}
			return null;
		}

		/// <summary>
		/// Every public reference field still null gets a blank: a child carrying the component, or a
		/// blank asset; asset fields of the component's serializable classes too.
		/// </summary>
		internal static void AddBlanks(Component c, int depth)
		{
			if (!(c is MonoBehaviour) || depth > 2) return;
			foreach (FieldInfo f in Serialization.Fields(c.GetType()))
				if (f.IsPublic && !keptNull.Contains(new KeyValuePair<Component, string>(c, f.Name))) blankField(c, f, c, depth);
		}

		static void blankField(object owner, FieldInfo f, Component c, int depth)
		{
			object value = f.GetValue(owner);
			if (value == null)
			{
				object blank = MakeBlank(f.FieldType, f.Name, c.transform, depth);
				if (blank != null) f.SetValue(owner, blank);
				return;
			}
			if (depth > 0 || value is Object || value is string) return;
			IEnumerable items = value is Array a ? a : value.GetType().IsDefined(typeof(SerializableAttribute), false) && value.GetType().IsClass ? new[] { value } : null;
			if (items == null) return;
			foreach (object item in items)
				if (item != null && item.GetType().IsClass && item.GetType().IsDefined(typeof(SerializableAttribute), false) && !(item is Object))
					foreach (FieldInfo nf in item.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
						if (typeof(Object).IsAssignableFrom(nf.FieldType) && !typeof(Component).IsAssignableFrom(nf.FieldType) && nf.FieldType != typeof(GameObject)) blankField(item, nf, c, depth + 1);
		}

		internal static object MakeBlank(Type type, string name, Transform parent, int depth)
		{
			if (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
			{
				if (type.IsAbstract || type == typeof(Component) || type == typeof(Behaviour) || type == typeof(MonoBehaviour)) return null;
				GameObject child = new GameObject(name);
				child.transform.parentValue = parent;
				parent.children.Add(child.transform);
				if (type == typeof(GameObject)) return child;
				Component comp = type == typeof(Transform) ? child.transform : child.AddComponent(type);
				if (comp is GUITexture gt) placeBlank(gt);
				foreach (Component added in child.components) AddBlanks(added, depth + 1);
				return comp;
			}
			if (typeof(Object).IsAssignableFrom(type) && !type.IsAbstract && type != typeof(Object))
			{
				Object asset = (Object)Activator.CreateInstance(type, true);
				asset.name = name;
				return asset;
			}
			return null;
		}

		static void placeBlank(GUITexture gt)
		{
			int cols = Mathf.Max(1, Screen.width / 40), rows = Mathf.Max(1, Screen.height / 40);
			int i = blankCount++ % (cols * rows);
			gt.transform.position = new Vector3(((i % cols) * 40 + 20f) / Screen.width, ((i / cols) * 40 + 20f) / Screen.height, 0f);
			gt.pixelInset = new Rect(-16f, -16f, 32f, 32f);
		}
		#endregion

		#region resources
		internal static Object Load(string path, Type type)
		{
			string key = path + "|" + (type == null ? "" : type.FullName);
			Object found;
			if (loaded.TryGetValue(key, out found) && found) return found;
			Object result;
			bool isObject = type == null || type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type) || type == typeof(Object);
			if (isObject && Prefabs[path] != null)
			{
				GameObject go = loaded.TryGetValue(path + "|", out found) && found ? (GameObject)found : buildPrefab(path);
				loaded[path + "|"] = go;
				result = type == null || type == typeof(GameObject) || type == typeof(Object) ? go : go.GetComponent(type);
			}
			else
			{
				string last = path.Split('/').Last();
				if (isObject)
				{
					PlayerLoop.BeginBuild();
					try
					{
						GameObject go = new GameObject(last) { isTemplate = true };
						Component comp = type != null && typeof(Component).IsAssignableFrom(type) && type != typeof(Transform) ? go.AddComponent(type) : null;
						if (comp != null) AddBlanks(comp, 0);
						result = comp != null ? (Object)comp : go;
					}
					finally { PlayerLoop.EndBuild(); }
				}
				else result = (Object)MakeBlank(type, last, null, 0);
			}
			loaded[key] = result;
			return result;
		}
		#endregion
	}

	/// <summary>Reads Vector2/3/4, Color and Rect from [x, y, ...] arrays as well as objects.</summary>
	class ValueConverter : JsonConverter
	{
		public override bool CanWrite { get { return false; } }
		public override bool CanConvert(Type t) { return t == typeof(Vector2) || t == typeof(Vector3) || t == typeof(Vector4) || t == typeof(Color) || t == typeof(Rect); }
		public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer) { throw new NotSupportedException(); }
		public override object ReadJson(JsonReader reader, Type t, object existing, JsonSerializer serializer)
		{
			JToken tok = JToken.Load(reader);
			float[] v;
			if (tok is JArray a) v = a.Select(x => (float)x).ToArray();
			else
			{
				string[] names = t == typeof(Color) ? new[] { "r", "g", "b", "a" } : t == typeof(Rect) ? new[] { "x", "y", "width", "height" } : new[] { "x", "y", "z", "w" };
				v = names.Select(n => tok[n] == null ? (n == "a" ? 1f : 0f) : (float)tok[n]).ToArray();
			}
			float g(int i) { return i < v.Length ? v[i] : (t == typeof(Color) && i == 3 ? 1f : 0f); }
			if (t == typeof(Vector2)) return new Vector2(g(0), g(1));
			if (t == typeof(Vector3)) return new Vector3(g(0), g(1), g(2));
			if (t == typeof(Vector4)) return new Vector4(g(0), g(1), g(2), g(3));
			if (t == typeof(Color)) return new Color(g(0), g(1), g(2), g(3));
			return new Rect(g(0), g(1), g(2), g(3));
		}
	}

	/// <summary>The engine's serialization rules: which fields are stored, their defaults, and Instantiate's copy.</summary>
	static class Serialization
	{
		static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();

		static bool engineType(Type t) { return t.Assembly == typeof(Object).Assembly; }

		/// <summary>Instance fields from the type up to (not including) Component; for game scripts only the serialized ones.</summary>
		internal static FieldInfo[] Fields(Type type)
		{
			FieldInfo[] result;
			if (fieldCache.TryGetValue(type, out result)) return result;
			List<FieldInfo> l = new List<FieldInfo>();
			for (Type t = type; t != null && t != typeof(Component) && t != typeof(Object) && t != typeof(object); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (engineType(t) || (!f.IsNotSerialized && (f.IsPublic || f.IsDefined(typeof(SerializeField), true)) && !f.IsInitOnly)) l.Add(f);
			return fieldCache[type] = l.ToArray();
		}

		internal static MemberInfo FindMember(Type type, string name)
		{
			for (Type t = type; t != null; t = t.BaseType)
			{
				MemberInfo m = (MemberInfo)t.GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					?? t.GetProperty(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly);
				if (m != null) return m;
			}
			return null;
		}

		static bool serializableClass(Type t) { return t.IsClass && !t.IsAbstract && t != typeof(string) && !typeof(Object).IsAssignableFrom(t) && !typeof(Delegate).IsAssignableFrom(t) && t.IsDefined(typeof(SerializableAttribute), false) && !t.IsArray && !t.IsGenericType; }

		internal static void ApplyDefaults(object target, int depth = 0)
		{
			if (depth > 4) return;
			Type type = target.GetType();
			// For a nested serializable object, only its public fields get defaults here, while
			// Unity also fills private fields marked SerializeField.
			IEnumerable<FieldInfo> fields = target is Component ? Fields(type).Where(f => !engineType(f.DeclaringType)) : type.GetFields(BindingFlags.Instance | BindingFlags.Public);
			foreach (FieldInfo f in fields)
			{
				if (f.IsInitOnly || f.GetValue(target) != null) continue;
				Type ft = f.FieldType;
				if (ft == typeof(string)) f.SetValue(target, string.Empty);
				else if (ft.IsArray) f.SetValue(target, Array.CreateInstance(ft.GetElementType(), 0));
				else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>)) f.SetValue(target, Activator.CreateInstance(ft));
				else if (serializableClass(ft) && ft != type) { object v = Activator.CreateInstance(ft, true); ApplyDefaults(v, depth + 1); f.SetValue(target, v); }
			}
		}

		/// <summary>Instantiate: a deep copy of the object tree; references into the copied tree point into the copy.</summary>
		internal static Object Instantiate(Object original, Transform parent, Vector3? position, Quaternion? rotation, bool worldPositionStays)
		{
			if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject source = original as GameObject ?? (original as Component)?.gameObject;
			if (source == null) { Object copy = original.ShallowCopy(); copy.name = original.name + "(Clone)"; return copy; }
			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			GameObject clone;
			PlayerLoop.BeginBuild();
			try
			{
				clone = copyTree(source, null, map);
				clone.name = source.name + "(Clone)";
				foreach (var pair in map.ToArray())
					if (pair.Key is Component from && !(from is Transform))
						foreach (FieldInfo f in Fields(from.GetType())) f.SetValue(pair.Value, mapValue(f.GetValue(from), map, 0));
				if (parent != null) clone.transform.SetParent(parent, worldPositionStays);
				else PlayerLoop.Register(clone);
				if (position.HasValue) clone.transform.position = position.Value;
				if (rotation.HasValue) clone.transform.rotation = rotation.Value;
			}
			finally { PlayerLoop.EndBuild(); }
			PlayerLoop.Activate(clone);
			return original is Component ? map[original] : clone;
		}

		static GameObject copyTree(GameObject source, Transform parent, Dictionary<Object, Object> map)
		{
			GameObject go = new GameObject(source.name) { tag = source.tag, layer = source.layer };
			go.activeSelfValue = source.activeSelfValue;
			Transform t = go.transform, st = source.transform;
			if (parent != null) { t.parentValue = parent; parent.children.Add(t); }
			t.localPosition = st.localPosition; t.localRotation = st.localRotation; t.localScale = st.localScale;
			map[source] = go; map[st] = t;
			foreach (Component c in source.components)
			{
				if (c is Transform || c.destroyed) continue;
				Component n = (Component)Activator.CreateInstance(c.GetType(), true);
				n.go = go;
				go.components.Add(n);
				map[c] = n;
			}
			foreach (Transform child in st.children) copyTree(child.gameObject, t, map);
			return go;
		}

		static object mapValue(object v, Dictionary<Object, Object> map, int depth)
		{
			if (v == null || depth > 6) return v;
			if (v is Object o) { Object m; return map.TryGetValue(o, out m) ? m : v; }
			Type t = v.GetType();
			if (t.IsPrimitive || t.IsEnum || v is string || t.IsValueType || v is Delegate) return v;
			if (v is Array a)
			{
				Array n = Array.CreateInstance(t.GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++) n.SetValue(mapValue(a.GetValue(i), map, depth + 1), i);
				return n;
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				IList n = (IList)Activator.CreateInstance(t);
				foreach (object e in (IList)v) n.Add(mapValue(e, map, depth + 1));
				return n;
			}
			if (t.IsDefined(typeof(SerializableAttribute), false) && t.IsClass && !t.IsGenericType)
			{
				object n = Activator.CreateInstance(t, true);
				// Every instance field of the nested serializable object is copied here, private
				// and non-serialized ones included; Unity's Instantiate carries over only
				// serialized fields and leaves the others at the values the constructor gives
				// them.
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
					if (!f.IsInitOnly) f.SetValue(n, mapValue(f.GetValue(v), map, depth + 1));
				return n;
			}
			return v;
		}
	}

	public static class Resources
	{
		/// <summary>
		/// A path with no prefab gives a new blank placeholder object or asset from SceneData.Load,
		/// while Unity returns null for a resource that does not exist.
		/// </summary>
		public static Object Load(string path) { return SceneData.Load(path, null); }
		public static T Load<T>(string path) where T : Object { return (T)SceneData.Load(path, typeof(T)); }
		public static Object Load(string path, Type systemTypeInstance) { return SceneData.Load(path, systemTypeInstance); }
		/// <summary>
		/// The asset is loaded before the request is built, so the request is already done with
		/// progress 1 when it is returned, unlike Unity, where an asynchronous load can finish in a
		/// later frame.
		/// </summary>
		public static ResourceRequest LoadAsync(string path) { return new ResourceRequest(Load(path)); }
		public static ResourceRequest LoadAsync<T>(string path) where T : Object { return new ResourceRequest(Load<T>(path)); }
		/// <summary>
		/// Nothing is unloaded here; the operation returned is already done.
		/// </summary>
		public static AsyncOperation UnloadUnusedAssets() { return new ResourceRequest(null); }
		/// <summary>
		/// The body is empty and the asset stays loaded, unlike Unity, which unloads the asset from
		/// memory.
		/// </summary>
		public static void UnloadAsset(Object assetToUnload) { }
	}

	public class ResourceRequest : AsyncOperation
	{
		public Object asset { get; private set; }
		internal ResourceRequest(Object asset) : base(null) { this.asset = asset; }
	}
}

namespace UnityEngine.SceneManagement
{

	public struct Scene
	{
		public string name { get; internal set; }
		public int buildIndex { get; internal set; }
		/// <summary>
		/// This returns every root object, including those kept across scene loads, whichever Scene
		/// value it is called on; Unity lists only the roots of that scene and keeps
		/// DontDestroyOnLoad objects in a scene of their own.
		/// </summary>
		public GameObject[] GetRootGameObjects() { return PlayerLoop.Roots.ToArray(); }
	}

	public static class SceneManager
	{
		static Scene active = new Scene { name = string.Empty, buildIndex = -1 };
		static int pending = -1;

		public static int sceneCountInBuildSettings { get { return SceneData.SceneNames.Length; } }
		public static Scene GetActiveScene() { return active; }

		public static void LoadScene(string sceneName) { int i = indexOf(sceneName); if (i >= 0) pending = i; }
		public static void LoadScene(int sceneBuildIndex) { if (valid(sceneBuildIndex)) pending = sceneBuildIndex; }
		public static AsyncOperation LoadSceneAsync(string sceneName) { int i = indexOf(sceneName); return i < 0 ? null : new AsyncOperation(() => load(i)); }
		public static AsyncOperation LoadSceneAsync(int sceneBuildIndex) { return valid(sceneBuildIndex) ? new AsyncOperation(() => load(sceneBuildIndex)) : null; }

		static int indexOf(string sceneName)
		{
			int i = Array.IndexOf(SceneData.SceneNames, sceneName);
			if (i < 0) Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings or the AssetBundle has not been loaded.");
			return i;
		}
		static bool valid(int index)
		{
			if (index >= 0 && index < sceneCountInBuildSettings) return true;
			Debug.LogError("Scene with build index " + index + " couldn't be loaded because it has not been added to the build settings.");
			return false;
		}

		internal static void LoadPending() { if (pending >= 0) { int i = pending; pending = -1; load(i); } }

		static void load(int index)
		{
			foreach (GameObject go in PlayerLoop.Roots.ToArray()) if (!go.keepOnLoad) PlayerLoop.DestroyNow(go);
			List<GameObject> built = SceneData.BuildScene(index);
			active = new Scene { name = SceneData.SceneNames[index], buildIndex = index };
			// Each scene load prints its name to standard output, which Unity does not do.
			Console.WriteLine("scene: " + active.name);
			foreach (GameObject go in built) PlayerLoop.Activate(go);
		}
	}
}
