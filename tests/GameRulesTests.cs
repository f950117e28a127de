using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

// The game's rules: the level made from its number, a pipe's links after a turn, the result saved per
// creatures saved with the next level opened, the arcade score and its multiplier.
public class GameRulesTests : GameTest
{
	// Column of a pipe named "[index]-row_column-pipe", 1 on the left.
	static int Column(GameObject pipe)
	{
		// For example "[3]-2_5-pipe" gives 5.
		return int.Parse(Regex.Match(pipe.name, @"^\[\d+\]-\d+_(\d+)-pipe").Groups[1].Value);
	}

	[Theory]
	[InlineData(1)]
	[InlineData(6)]
	[InlineData(17)]
	public void ALevelNumberAlwaysGivesTheSameBoardWithOneValveOnTheLeftAndOneOutletOnTheRight(int level)
	{
		// With every tutorial letter set to F, no tutorial covers the board.
		SaveVar.Instance.prefTuto.val = "FFFF";
		// An F first letter means not locked, so the level button can be tapped.
		SaveVar.Instance.prefLevelsStats[level] = "FFFFF";
		OpenLevel("GameMode_Normal", level);
		Assert.Equal(level, SaveVar.Instance.currentLevelName);
		var pipes = LevelGenerator.Instance.l_allPipes;
		GameObject start = Assert.Single(pipes, go => go.name.EndsWith("(start)"));
		GameObject end = Assert.Single(pipes, go => go.name.EndsWith("(end)"));
		Assert.Equal(1, Column(start));
		Assert.Equal(LevelGenerator.Instance.x_pipes, Column(end));
		Assert.Equal(LevelGenerator.Instance.x_pipes * LevelGenerator.Instance.y_pipes, pipes.Count);
		string[] layout = Layout();

		// A fresh launch must build the same board, so the layout depends on the level number
		// alone.
		Restart();
		OpenLevel("GameMode_Normal", level);
		Assert.Equal(layout, Layout());
	}

	[Fact]
	public void ATappedPipeTurnsAQuarterAndItsLinksFollowItsOpeningsAndItsNeighbours()
	{
		SaveVar.Instance.prefTuto.val = "FFFF";
		OpenLevel("GameMode_Normal", 1);
		int checkedTurns = 0;
		foreach (GameObject go in LevelGenerator.Instance.l_allPipes.ToArray())
		{
			if (GameManager.Instance.b_isEnd)
				break;
			PipeScript pipe = go.GetComponent<PipeScript>();
			Transform turning = go.GetComponentInChildren<TweenRotation>().transform;
			int angle = Mathf.RoundToInt(turning.localEulerAngles.z);
			int[] before = pipe.i_currentPipeNodePos.ToArray();

			Tap(go.name);
			Wait(0.3f);

			// A tap takes 90 degrees off the angle, for example 0 gives 270. The + 360 and the
			// second % keep the result in 0..359, because C# % keeps the sign of the left side.
			Assert.Equal(((angle - 90) % 360 + 360) % 360, Mathf.RoundToInt(turning.localEulerAngles.z) % 360);
			for (int d = 0; d < 4; d++)
			{
				// The openings move by one direction: an opening at 0 before the tap is at 1 after
				// it.
				Assert.Equal(before[(d + 3) % 4], pipe.i_currentPipeNodePos[d]);
				GameObject next = pipe.go_voisins[d];
				if (next == null)
					continue;
				PipeScript neighbour = next.GetComponent<PipeScript>();
				// A link exists on both sides only when the two pipes face each other; the
				// neighbour's facing side is (d + 2) % 4.
				bool open = pipe.i_currentPipeNodePos[d] == 1 && neighbour.i_currentPipeNodePos[(d + 2) % 4] == 1;
				Assert.Equal(open, pipe.b_isLinked[d]);
				Assert.Equal(open, neighbour.b_isLinked[(d + 2) % 4]);
			}
			checkedTurns++;
		}
		Assert.True(checkedTurns > 5);
	}

	// "TFFFF": [0] T = locked, [1..4] T = won saving 0..3 creatures. In time attack a creature is lost at each third.
	[Theory]
	[InlineData("GameMode_Normal", 3, 0f, 3)]
	[InlineData("GameMode_HardMode", 1, 1f / 3f, 2)]
	public void AWinMarksTheCreaturesSavedKeepsTheOtherMarksAndOpensTheNextLevel(string mode, int level, float timeSpent, int saved)
	{
		SaveVar.Instance.prefTuto.val = "FFFF";
		SaveVar.Instance.prefLevelsStats[level] = "FFFFF";
		OpenLevel(mode, level);
		int index = SaveVar.Instance.currentLevel;
		// Existing marks must survive the win: the 'T' at index 3 stays, and the next level only
		// loses its lock letter, so "TFTFF" becomes "FFTFF".
		SaveVar.Instance.prefLevelsStats[index] = "FTFTF";
		SaveVar.Instance.prefLevelsStats[index + 1] = "TFTFF";
		// Spends the given share of the timer first. In hard mode a third costs one creature, so 2
		// are saved.
		while (GameManager.Instance.f_timer < GameManager.Instance.maxTime_Timer * timeSpent)
			Wait(0.1f);

		SolveLevel();
		Wait(10);
		Assert.True(GameManager.Instance.s_pausePanel.isGoodJob);
		Assert.Equal(saved, UIManager.Instance.creatures_save);
		char[] expected = "FTFTF".ToCharArray();
		// For example saved = 3 sets index 4, giving "FTFTT".
		expected[1 + saved] = 'T';
		Assert.Equal(new string(expected), SaveVar.Instance.prefLevelsStats[index]);
		Assert.Equal("FFTFF", SaveVar.Instance.prefLevelsStats[index + 1]);
	}

	// Each pipe the water runs through adds its points times the multiplier of the x2 bonuses on the path.
	[Theory]
	[InlineData(false, 1)]
	[InlineData(true, 2)]
	public void ArcadePipesScoreTheirPointsTimesTheMultiplier(bool bonusX2, int multiplier)
	{
		SaveVar.Instance.prefTuto.val = "FFFF";
		var path = ArcadePath.Open();
		foreach (GameObject go in LevelGenerator.Instance.l_allPipes)
			go.GetComponent<PipeScript>().bonusID = -1;
		if (bonusX2)
			path[path.Count / 2].Key.bonusID = 0;

		Assert.True(ArcadePath.Join());
		Assert.Equal(multiplier, GameManager.Instance.currentCoefMultiplicator);
		// the pipes the water runs through, with their points, until they fall and new ones drop in
		var watered = new System.Collections.Generic.Dictionary<PipeScript, int>();
		// Runs while the water flows (b_isEnd), capped at 500 frames.
		for (int frame = 0; frame < 500 && GameManager.Instance.b_isEnd; frame++)
		{
			// Points are read on first sight, because watered pipes fall and are replaced by new
			// ones.
			foreach (GameObject go in GameManager.Instance.l_ARCADE_allNeedToDestroy)
				if (!watered.ContainsKey(go.GetComponent<PipeScript>()))
					watered[go.GetComponent<PipeScript>()] = go.GetComponent<PipeScript>().points;
			Wait(EngineLoop.FrameTime);
		}
		// A way from the left column to the right one passes through at least one pipe per column.
		Assert.True(watered.Count >= LevelGenerator.Instance.x_pipes);
		int points = watered.Values.Sum();
		Assert.Equal(points * multiplier, GameManager.Instance.score);
		Assert.Equal("Score : " + points * multiplier, Text("Score"));
	}

	// Each arcade turn ends its fall once: the tutorial of that turn opens once, with one popup sound.
	[Fact]
	public void EachArcadeTurnOpensItsTutorialOnce()
	{
		SaveVar.Instance.prefTuto.val = "FFFT";
		ArcadePath.Open();
		foreach (string title in new[] { "Score x2", "Extra time" })
		{
			// The single popup sound is counted per turn.
			AudioSource.played.Clear();
			Assert.True(ArcadePath.Join());
			Wait(6);
			Assert.Equal(title, Text("TutoTitle"));
			Assert.Single(AudioSource.played, "sfx_showPopup");
			Tap("Tuto_btnOK");
			Wait(2);
		}
	}
}
