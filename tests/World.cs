// Test helper: each test gets a fresh engine world (no objects, clock at zero) and its own empty data folder, with
// the game's shipped data as streaming assets; errors and exceptions the game logs are collected.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public abstract class World : IDisposable
{
	protected readonly string DataFolder = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
	protected readonly List<string> Errors = new List<string>();

	protected World()
	{
		Debug.WriteToConsole = false;
		Engine.Reset();
		Directory.CreateDirectory(DataFolder);
		Engine.SetDataFolders(DataFolder, Path.Combine(AppContext.BaseDirectory, "StreamingAssets"));
		Application.logMessageReceived += Collect;
	}

	void Collect(string message, string stackTrace, LogType type)
	{
		if (type == LogType.Error || type == LogType.Exception) Errors.Add(message + "\n" + stackTrace);
	}

	protected static void Frames(int count) { Engine.Run(count); }

	public void Dispose()
	{
		Application.logMessageReceived -= Collect;
		Engine.Reset();
		try { Directory.Delete(DataFolder, true); } catch (IOException) { }
	}
}
