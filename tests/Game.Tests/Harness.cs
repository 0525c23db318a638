using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
	// the game has an Environment class of its own
	using Environment = System.Environment;

	/// <summary>Drives the game through the engine stand-in, as the start program does.</summary>
	public static class Harness
	{
		/// <summary>An empty PlayerPrefs store in a file of its own.</summary>
		public static void FreshStore()
		{
			Environment.SetEnvironmentVariable("PLAYERPREFS_FILE", Path.Combine(Path.GetTempPath(), "game-tests-prefs-" + Environment.ProcessId + ".txt"));
			PlayerPrefs.DeleteAll();
		}

		/// <summary>A fresh store and a start at the given scene.</summary>
		public static void StartAt(string scene)
		{
			FreshStore();
			PlayerLoop.Start(scene);
		}

		public static void Wait(float seconds) { PlayerLoop.Run(seconds); }

		public static void Click(string name)
		{
			Assert.True(Commands.FindButton(name) != null, "no button " + name);
			Commands.Execute("click " + name);
		}

		public static string Scene { get { return UnityEngine.SceneManagement.SceneManager.GetActiveScene().name; } }

		/// <summary>The text of the active GUIText on the object named so.</summary>
		public static string Text(string name)
		{
			GUIText t = PlayerLoop.AllObjects().Where(g => g.name == name && g.activeInHierarchy).Select(g => g.GetComponent<GUIText>()).LastOrDefault(x => x != null);
			Assert.True(t != null, "no text " + name);
			return t.text;
		}
	}
}
