using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// A fresh start of the player for each test: its own saved settings and Play Games files, the Menu scene loaded.
public abstract class GameTest : IDisposable
{
	protected readonly string folder = Path.Combine(Path.GetTempPath(), "plumber2-tests", Guid.NewGuid().ToString("N"));

	protected GameTest()
	{
		Directory.CreateDirectory(folder);
		Environment.SetEnvironmentVariable("PLUMBER_PREFS", Path.Combine(folder, "prefs.json"));
		Environment.SetEnvironmentVariable("PLUMBER_PLAYGAMES", Path.Combine(folder, "playgames.json"));
		Restart();
	}

	// Quits and starts the player again on the same files, as a user reopening the game.
	protected void Restart()
	{
		PlayerPrefs.Save();
		CloudManager.receivedData = false;
		Program.Start();
	}

	protected void Tap(string name) { Assert.True(Program.Tap(name), "no active object named " + name); }
	protected void Wait(float seconds) { EngineLoop.RunSeconds(seconds); }
	protected void Key(KeyCode key) { Program.Key(key); }
	protected static GameObject Find(string name) { return GameObject.Find(name); }
	protected static string Text(string name) { return Find(name).GetComponent<UILabel>().text; }

	public void Dispose()
	{
		Assert.Empty(EngineLoop.Exceptions);
		try { Directory.Delete(folder, true); } catch (IOException) { }
	}
}
