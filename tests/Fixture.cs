using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// A fresh start of the player for each test: its own saved settings and Play Games files, the Menu scene loaded.
public abstract class GameTest : IDisposable
{
	/// <summary>
	/// A new folder per test instance, so no test reads another test's prefs or Play Games files.
	/// </summary>
	protected readonly string folder = Path.Combine(Path.GetTempPath(), "plumber2-tests", Guid.NewGuid().ToString("N"));

	protected GameTest()
	{
		Directory.CreateDirectory(folder);
		// Environment variables are process-wide, which is why the assembly turns test
		// parallelization off. They are set before Restart so the player reads this test's files.
		Environment.SetEnvironmentVariable("PLUMBER_PREFS", Path.Combine(folder, "prefs.json"));
		Environment.SetEnvironmentVariable("PLUMBER_PLAYGAMES", Path.Combine(folder, "playgames.json"));
		Restart();
	}

	// Quits and starts the player again on the same files, as a user reopening the game.
	protected void Restart()
	{
		// Saves first so the last frame's changes survive the restart.
		PlayerPrefs.Save();
		// This flag is static and would otherwise carry over from the previous run, so the new
		// launch would not load the cloud data again.
		CloudManager.receivedData = false;
		Program.Start();
	}

	protected void Tap(string name) { Assert.True(Program.Tap(name), "no active object named " + name); }
	protected void Wait(float seconds) { EngineLoop.RunSeconds(seconds); }
	protected void Key(KeyCode key) { Program.Key(key); }
	protected static GameObject Find(string name) { return GameObject.Find(name); }
	protected static string Text(string name) { return Find(name).GetComponent<UILabel>().text; }

	// What the board shows, pipe by pipe: its name (row, column, start/end), sprite and angle.
	protected static string[] Layout()
	{
		return LevelGenerator.Instance.l_allPipes.Select(go => go.name + " " + go.GetComponent<PipeScript>().SPR_pipe.spriteName
			+ " " + System.Math.Round(go.GetComponentInChildren<TweenRotation>().transform.localEulerAngles.z)).ToArray();
	}

	// Turns each pipe of the level's path, tap by tap as a player would, until it opens towards the valve, the
	// outlet and each neighbour the level joined it to.
	protected void SolveLevel()
	{
		foreach (GameObject go in LevelGenerator.Instance.l_allPipes.ToArray())
		{
			PipeScript pipe = go.GetComponent<PipeScript>();
			bool[] needed = new bool[4];
			for (int d = 0; d < 4; d++)
			{
				GameObject next = pipe.go_voisins[d];
				// The start pipe must open left (0) towards the valve, and the end pipe right (2)
				// towards the outlet.
				needed[d] = (d == 0 && pipe.b_isStartPipe) || (d == 2 && pipe.b_isEndPipe)
					|| (next != null && (pipe.go_child.Contains(next) || next.GetComponent<PipeScript>().go_child.Contains(go)));
			}
			// Each tap turns the pipe a quarter, so four taps try every angle. It stops early once
			// the level has ended.
			for (int turn = 0; turn < 4 && !Opens(pipe, needed) && !GameManager.Instance.b_isEnd; turn++)
			{
				Tap(go.name);
				Wait(0.3f);
			}
		}
	}

	static bool Opens(PipeScript pipe, bool[] needed)
	{
		for (int d = 0; d < 4; d++)
			if (needed[d] && pipe.i_currentPipeNodePos[d] != 1)
				return false;
		return true;
	}

	// Plays the way from the home screen to a mode's level select, on a later launch.
	protected void OpenLevelSelect(string mode)
	{
		Wait(4);
		// Otherwise Play on a first launch goes straight to level 1 instead of the mode select.
		SaveVar.Instance.prefFirstLaunch.val = false;
		Tap("Home_Play");
		Wait(0.5f);
		Tap(mode);
		Wait(0.5f);
	}

	// Plays the way to a mode's level select, then taps the level button of the chapter shown.
	protected void OpenLevel(string mode, int level)
	{
		OpenLevelSelect(mode);
		Tap("Level-" + level.ToString("D2"));
		Wait(2);
	}

	public void Dispose()
	{
		// Fails the test if the player raised any exception. A folder still in use is left behind
		// rather than failing the test.
		Assert.Empty(EngineLoop.Exceptions);
		try { Directory.Delete(folder, true); } catch (IOException) { }
	}
}
