// Test helper: each test gets a fresh engine world (no objects, clock at zero) and its own empty data folder, with
// the game's shipped data as streaming assets; errors and exceptions the game logs are collected. The tests share one
// process, so the game's static state that a new run starts with is set back too.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using ZenveTro.Debugger;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public abstract class World : IDisposable
{
	protected readonly string DataFolder = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
	protected readonly List<string> Errors = new List<string>();

	protected World()
	{
		Debug.WriteToConsole = false;
		Engine.Reset();
		Static(typeof(MainMenuScreen), "_firstLoadDone", false);
		Static(typeof(LogTracker), "_sendEmailCallback", null);
		Static(typeof(LogTracker), "_lastEmailedLog", null);
		Static(typeof(LogTracker), "_cooldown", 0);
		Static(typeof(LogTracker), "_cooldownIncrease", 10);
		Directory.CreateDirectory(DataFolder);
		Engine.SetDataFolders(DataFolder, Path.Combine(AppContext.BaseDirectory, "StreamingAssets"));
		Application.logMessageReceived += Collect;
	}

	static void Static(Type type, string field, object value)
	{
		type.GetField(field, BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, value);
	}

	void Collect(string message, string stackTrace, LogType type)
	{
		if (type == LogType.Error || type == LogType.Exception) Errors.Add(message + "\n" + stackTrace);
	}

	protected static void Frames(int count) { Engine.Run(count); }

	/// <summary>The MainMenu scene as a returning player starts it: locale chosen, crash-report prompt answered.</summary>
	protected static MainMenuScreen OpenMenu(int frames)
	{
		PlayerPrefs.SetString("locale", "en");
		PlayerPrefs.SetInt("ANALYTICS", 0);
		MainMenuScene.Register();
		SceneManager.LoadScene(MainMenuScene.Name);
		Frames(frames);
		return UnityEngine.Object.FindObjectOfType<MainMenuScreen>();
	}

	public void Dispose()
	{
		Application.logMessageReceived -= Collect;
		Engine.Reset();
		try { Directory.Delete(DataFolder, true); } catch (IOException) { }
	}
}
