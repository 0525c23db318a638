// The start program: starts the game at build index 0 (or at --scene NAME) and plays the commands
// of a script file, or of standard input, through the engine stand-in's player loop.
using System;
using System.IO;
using UnityEngine;

public static class Player
{
	public static void Main(string[] args)
	{
		string scene = null, script = null;
		for (int i = 0; i < args.Length; i++) {
			if (args[i] == "--scene" && i + 1 < args.Length) { scene = args[++i]; }
			else { script = args[i]; }
		}
		PlayerLoop.Start(scene);
		using (TextReader reader = script != null ? new StreamReader(script) : Console.In) {
			Commands.RunScript(reader);
		}
	}
}
