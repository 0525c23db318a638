// Engine stand-in: the commands of the start program (DESIGN.md section 4), one per line.
using System;
using System.Globalization;
using System.IO;
using System.Linq;

namespace UnityEngine
{
	public static class Commands
	{
		static readonly CultureInfo inv = CultureInfo.InvariantCulture;

		/// <summary>Plays every line of the script; stops at quit or Application.Quit.</summary>
		public static void RunScript(TextReader script)
		{
			string line;
			while (!PlayerLoop.QuitRequested && (line = script.ReadLine()) != null)
				if (!Execute(line)) break;
		}

		/// <summary>Runs one command; false for quit.</summary>
		public static bool Execute(string line)
		{
			string[] a = line.Trim().Split(new[] { ' ' }, 2, StringSplitOptions.RemoveEmptyEntries);
			if (a.Length == 0 || a[0].StartsWith("#")) return true;
			string arg = a.Length > 1 ? a[1].Trim() : string.Empty;
			switch (a[0])
			{
				case "wait": PlayerLoop.Run(float.Parse(arg, inv)); break;
				case "click": if (Press(arg)) { Release(); PlayerLoop.Frame(); } break;
				case "press":
					string[] xy = arg.Split(' ');
					float x;
					if (xy.Length == 2 && float.TryParse(xy[0], NumberStyles.Float, inv, out x)) { Input.PointerDown(Point(arg)); PlayerLoop.Frame(); }
					else Press(arg);
					break;
				case "move": Input.PointerMove(Point(arg)); PlayerLoop.Frame(); break;
				case "release": Release(); break;
				case "tap": Input.PointerDown(Point(arg)); PlayerLoop.Frame(); Release(); PlayerLoop.Frame(); break;
				case "key":
					KeyCode key = (KeyCode)Enum.Parse(typeof(KeyCode), arg, true);
					Input.KeyDown(key); PlayerLoop.Frame(); Input.KeyUp(key); PlayerLoop.Frame();
					break;
				case "tilt": Input.acceleration = new Vector3(float.Parse(arg, inv), Input.acceleration.y, Input.acceleration.z); break;
				case "axis":
					string[] nv = arg.Split(' ');
					Input.SetAxis(nv[0], float.Parse(nv[1], inv));
					break;
				case "screen": Console.Write(Screen()); break;
				case "prefs": foreach (string k in PlayerPrefs.Keys) Console.WriteLine("pref: " + k); break;
				case "quit": return false;
				default: Console.WriteLine("unknown command: " + line); break;
			}
			return true;
		}

		/// <summary>The pixel "X Y".</summary>
		static Vector2 Point(string text)
		{
			string[] xy = text.Split(' ');
			return new Vector2(float.Parse(xy[0], inv), float.Parse(xy[1], inv));
		}

		/// <summary>The active, enabled GUITexture on the object named so; null when there is none.</summary>
		public static GUITexture FindButton(string name)
		{
			return PlayerLoop.AllObjects().Where(g => g.name == name && g.activeInHierarchy)
				.Select(g => g.GetComponent<GUITexture>()).LastOrDefault(t => t != null && t.enabled);
		}

		/// <summary>Puts a finger down at the centre of the named GUITexture and runs a frame.</summary>
		public static bool Press(string name)
		{
			GUITexture t = FindButton(name);
			if (t == null) { Console.WriteLine("no button: " + name); return false; }
			Input.PointerDown(t.GetScreenRect().center);
			PlayerLoop.Frame();
			return true;
		}

		/// <summary>Lifts every finger and runs a frame.</summary>
		public static void Release() { Input.PointerUp(); PlayerLoop.Frame(); }

		/// <summary>Every active GUIText's text and every enabled GUITexture's name and rect, one a line.</summary>
		public static string Screen()
		{
			System.Text.StringBuilder sb = new System.Text.StringBuilder();
			foreach (GameObject g in PlayerLoop.AllObjects().Where(o => o.activeInHierarchy))
			{
				GUIText text = g.GetComponent<GUIText>();
				if (text != null && text.enabled) sb.Append("text ").Append(g.name).Append(": ").Append((text.richText ? System.Text.RegularExpressions.Regex.Replace(text.text, "<[^>]*>", "") : text.text).Replace("\n", "\\n")).Append('\n');
				GUITexture tex = g.GetComponent<GUITexture>();
				if (tex != null && tex.enabled) sb.Append("texture ").Append(g.name).Append(' ').Append(tex.GetScreenRect()).Append('\n');
			}
			foreach (string d in GUI.Drawn) sb.Append("gui ").Append(d).Append('\n');
			return sb.ToString();
		}
	}
}
