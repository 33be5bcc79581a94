// The host program: does the engine's part for the game's scripts. It registers the scenes and
// prefabs, loads scene 0, and runs the frame loop from commands typed one a line.
using System;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class Program
{
	public static int Main(string[] args) {
		string data = "save";
		for (int i = 0; i + 1 < args.Length; i++)
			if (args[i] == "--data")
				data = args[i + 1];
		EngineHost.SetPersistentDataPath(Path.GetFullPath(data));
		Scenes.Register();
		SceneManager.LoadScene(0);

		string line;
		while ((line = Console.ReadLine()) != null)
			if (!Commands.Run(line, Console.Out))
				return 0;
		EngineHost.Quit();
		return 0;
	}
}
