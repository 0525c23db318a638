// Engine stand-in: Debug, PlayerPrefs, Application, Screen, SystemInfo, QualitySettings.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace UnityEngine
{
	public static class Debug
	{
		public static void Log(object message) { Console.WriteLine(message); }
		public static void Log(object message, Object context) { Log(message); }
		public static void LogWarning(object message) { Console.WriteLine("Warning: " + message); }
		public static void LogWarning(object message, Object context) { LogWarning(message); }
		public static void LogError(object message) { Console.WriteLine("Error: " + message); }
		public static void LogError(object message, Object context) { LogError(message); }
		public static void LogException(Exception exception, Object context) { LogException(exception); }
		public static void LogException(Exception exception) { Console.WriteLine("Exception: " + exception.GetType().Name + ": " + exception.Message + " " + firstFrame(exception)); }
		public static void DrawLine(Vector3 start, Vector3 end) { }
		public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
		public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration) { }
		static string firstFrame(Exception e)
		{
			string trace = e.StackTrace ?? string.Empty;
			string line = trace.Split('\n').FirstOrDefault(l => l.Contains(".cs:line")) ?? trace.Split('\n').FirstOrDefault() ?? string.Empty;
			return line.Trim();
		}
	}

	/// <summary>
	/// A real key/value store, written to the file named by PLAYERPREFS_FILE (default playerprefs.txt)
	/// on every change, so that a second start continues the first.
	/// </summary>
	public static class PlayerPrefs
	{
		static Dictionary<string, string> values;

		static string path { get { string p = Environment.GetEnvironmentVariable("PLAYERPREFS_FILE"); return string.IsNullOrEmpty(p) ? "playerprefs.txt" : p; } }

		static Dictionary<string, string> store { get { if (values == null) Reload(); return values; } }

		internal static void Reload()
		{
			values = new Dictionary<string, string>();
			if (!File.Exists(path)) return;
			foreach (string line in File.ReadAllLines(path))
			{
				int tab = line.IndexOf('\t');
				if (tab > 0) values[unescape(line.Substring(0, tab))] = unescape(line.Substring(tab + 1));
			}
		}

		public static void Save()
		{
			StringBuilder sb = new StringBuilder();
			foreach (var kv in store) sb.Append(escape(kv.Key)).Append('\t').Append(escape(kv.Value)).Append('\n');
			File.WriteAllText(path, sb.ToString());
		}

		static string escape(string s) { return s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r"); }
		static string unescape(string s)
		{
			StringBuilder sb = new StringBuilder();
			for (int i = 0; i < s.Length; i++)
			{
				if (s[i] == '\\' && i + 1 < s.Length) { char n = s[++i]; sb.Append(n == 't' ? '\t' : n == 'n' ? '\n' : n == 'r' ? '\r' : n); }
				else sb.Append(s[i]);
			}
			return sb.ToString();
		}

		/// <summary>
		/// Every change is written to the file at once in this stub, while Unity keeps changes in
		/// memory until Save is called or the application quits.
		/// </summary>
		static void set(string key, string value) { store[key] = value; Save(); }
		public static void SetInt(string key, int value) { set(key, "i:" + value); }
		public static void SetString(string key, string value) { set(key, "s:" + (value ?? string.Empty)); }
		public static int GetInt(string key) { return GetInt(key, 0); }
		public static int GetInt(string key, int defaultValue)
		{
			string v; int r;
			return store.TryGetValue(key, out v) && v.StartsWith("i:") && int.TryParse(v.Substring(2), out r) ? r : defaultValue;
		}
		public static string GetString(string key) { return GetString(key, string.Empty); }
		public static string GetString(string key, string defaultValue)
		{
			string v;
			return store.TryGetValue(key, out v) && v.StartsWith("s:") ? v.Substring(2) : defaultValue;
		}
		public static bool HasKey(string key) { return store.ContainsKey(key); }
		public static void DeleteKey(string key) { if (store.Remove(key)) Save(); }
		public static void DeleteAll() { store.Clear(); Save(); }
		/// <summary>The stored keys, for the start program's prefs command.</summary>
		public static IEnumerable<string> Keys { get { return store.Keys.ToArray(); } }
	}

	public enum SystemLanguage { Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian, Faroese, Finnish, French, German, Greek, Hebrew, Hungarian, Icelandic, Indonesian, Italian, Japanese, Korean, Latvian, Lithuanian, Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian, Spanish, Swedish, Thai, Turkish, Ukrainian, Vietnamese, ChineseSimplified, ChineseTraditional, Unknown }
	public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

	public static class Application
	{
		/// <summary>The member of SystemLanguage named by SYSTEM_LANGUAGE; English when it is unset.</summary>
		public static SystemLanguage systemLanguage
		{
			get { SystemLanguage l; return Enum.TryParse(Environment.GetEnvironmentVariable("SYSTEM_LANGUAGE"), true, out l) ? l : SystemLanguage.English; }
		}
		/// <summary>
		/// This property can be set in this stub, while in Unity it is read-only and reports the
		/// device's real network state.
		/// </summary>
		public static NetworkReachability internetReachability { get; set; } = NetworkReachability.NotReachable;
		public static void OpenURL(string url) { Console.WriteLine("open url: " + url); }
		public static void Quit() { Console.WriteLine("quit"); PlayerLoop.QuitRequested = true; }
		public static void LoadLevel(string name) { SceneManagement.SceneManager.LoadScene(name); }
		public static void LoadLevel(int index) { SceneManagement.SceneManager.LoadScene(index); }
	}

	public static class Screen
	{
		public static int width { get; set; } = 1280;
		public static int height { get; set; } = 720;
	}

	public static class SystemInfo
	{
		/// <summary>
		/// The identifier is the same fixed text on every machine in this stub, while Unity gives a
		/// value for each device.
		/// </summary>
		public static string deviceUniqueIdentifier { get { return "standin-device"; } }
	}

	public static class QualitySettings
	{
		static int level;
		public static int GetQualityLevel() { return level; }
		public static void SetQualityLevel(int index) { level = index; }
		public static void SetQualityLevel(int index, bool applyExpensiveChanges) { level = index; }
		/// <summary>
		/// The level names are fixed in this stub, and SetQualityLevel stores any index. Unity
		/// takes the names from the project's quality settings.
		/// </summary>
		public static string[] names { get { return new[] { "Low", "High" }; } }
	}
}
