// The start: what Unity's player would do. It points the data folders, builds the MainMenu scene as the scene file
// holds it (MainMenuScene), and runs the frame loop at 60 frames a second of game time, driven by standard input:
// each line is a key to press (a KeyCode name, held for a tenth of a second) or a number of frames to let pass.
// After each line it prints what a player would see (ScreenView). It ends on Application.Quit or the end of input.
using System;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class Program
{
	public const int KeyHoldFrames = 6;

	public static int Main(string[] args)
	{
		string data = Path.GetFullPath(args.Length > 0 ? args[0] : "data");
		Directory.CreateDirectory(data);
		Engine.SetDataFolders(data, Path.Combine(AppContext.BaseDirectory, "StreamingAssets"));
		MainMenuScene.Register();
		SceneManager.LoadScene(MainMenuScene.Name);
		Engine.Step();
		Console.WriteLine(ScreenView.Describe());
		string line;
		while (!Engine.QuitRequested && (line = Console.ReadLine()) != null)
		{
			if (!Apply(line.Trim())) continue;
			Console.WriteLine(ScreenView.Describe());
		}
		Engine.Shutdown();
		return 0;
	}

	/// <summary>Presses a key or lets frames pass; false for a line that is neither.</summary>
	public static bool Apply(string line)
	{
		if (line.Length == 0) return false;
		if (int.TryParse(line, out int frames))
		{
			Engine.Run(frames);
			return true;
		}
		if (!Enum.TryParse(line, true, out KeyCode key))
		{
			Console.WriteLine("Not a key or a number of frames: " + line);
			return false;
		}
		Engine.SetKey(key, true);
		Engine.Run(KeyHoldFrames);
		Engine.SetKey(key, false);
		Engine.Run(1);
		return true;
	}
}
