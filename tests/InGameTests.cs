/*
 * Drives whole rounds the way a player would, with taps, keys, application pauses and simulated
 * seconds, then checks the scene, the pause panel's flags, the saved stats and the stubbed plugin,
 * banner and ad records. The tests share state through singletons such as GameManager and SaveVar,
 * so most of them set the tutorial flags first, which keeps tutorial popups from covering the
 * board. ArcadePath finds a way across an arcade board by depth-first search over tiles that some
 * turn can open at both ends. It then taps those tiles until the water runs, and if no way exists
 * it replays for new boards.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Advertisements;
using Xunit;

// Replay and next level, time attack, arcade, pause, ads and animations, played from the player: taps, keys,
// frames.
public class InGameTests : GameTest
{
	static PausePanel Pause { get { return GameManager.Instance.s_pausePanel; } }

	[Fact]
	public void ReplayPlaysTheSameLayoutAgainAndNextPlaysTheNextLevel()
	{
		SaveVar.Instance.prefTuto.val = "FFFF";
		OpenLevel("GameMode_Normal", 1);
		string[] layout = Layout();
		SolveLevel();
		Wait(10);
		Assert.True(Pause.isGoodJob);

		// Replay must rebuild the same level, so the layout taken before the first win has to come
		// back unchanged.
		Tap("IGPause_Replay");
		Wait(2);
		Assert.Equal(1, SaveVar.Instance.currentLevelName);
		Assert.False(GameManager.Instance.b_isEnd);
		Assert.Equal(layout, Layout());

		SolveLevel();
		Wait(10);
		Assert.True(Pause.isGoodJob);
		Tap("IGPause_NextLevel");
		Wait(2);
		Assert.Equal(2, SaveVar.Instance.currentLevelName);
		Assert.False(Pause.panelPause.activeSelf);
		Assert.NotEqual(layout, Layout());
	}

	[Fact]
	public void TimeAttackLosesACreatureEachThirdThenEndsInGameOverWithoutAVideo()
	{
		SaveVar.Instance.prefTuto.val = "FFFF";
		OpenLevel("GameMode_HardMode", 1);
		// A creature dies at each third of the timer, so each wait of one third should close one
		// more pair of eyes, starting from Eyes3.
		float third = GameManager.Instance.maxTime_Timer / 3f;
		Assert.True(Find("TimerHolder").activeInHierarchy);
		string[] eyes = { "Eyes1", "Eyes2", "Eyes3" };
		Assert.All(eyes, e => Assert.Equal("yeux_ouverts", Find(e).GetComponent<UISprite>().spriteName));

		Wait(third);
		Assert.Equal("yeux_morts", Find("Eyes3").GetComponent<UISprite>().spriteName);
		Assert.Equal("yeux_ouverts", Find("Eyes2").GetComponent<UISprite>().spriteName);
		Wait(third);
		Assert.Equal("yeux_morts", Find("Eyes2").GetComponent<UISprite>().spriteName);
		Assert.Equal("yeux_ouverts", Find("Eyes1").GetComponent<UISprite>().spriteName);
		Assert.False(Pause.isGameOver);

		// The extra three seconds give the defeat animation and the end panel time to appear once
		// the last third runs out.
		Wait(third + 3);
		Assert.Equal("yeux_morts", Find("Eyes1").GetComponent<UISprite>().spriteName);
		Assert.Equal("defaite", Find("Character").GetComponent<SkeletonAnimation>().AnimationName);
		Assert.True(Pause.isGameOver);
		Assert.False(Pause.isUnityAds);
		Assert.Equal("Game over", Text("EndMessage"));
		// Substring(1) skips the lock flag, so none of the four won marks may be set after a loss.
		Assert.Equal("FFFF", SaveVar.Instance.prefLevelsStats[SaveVar.Instance.currentLevel].Substring(1));
	}

	[Fact]
	public void ArcadeScoresAJoinedPathAndTimeUpEndsWithTheScoreSavedAndSubmitted()
	{
		SaveVar.Instance.prefTuto.val = "FFFF";
		// Starting from a high score of 0 makes this round's score the new best, so it must be
		// saved and submitted to the leaderboard.
		SaveVar.Instance.prefHighScore.val = 0;
		AndroidPlugin.Plugin.calls.Clear();
		ArcadePath.Open();
		Assert.Equal("InGame", Application.loadedLevelName);
		Assert.Equal("Score : 0", Text("Score"));
		// For example, with x_pipes 7 the end tiles are those whose names contain "_7-pipe", while
		// the start tiles contain "_1-pipe".
		string lastColumn = "_" + LevelGenerator.Instance.x_pipes + "-pipe";
		Assert.All(LevelGenerator.Instance.l_allPipes, go =>
		{
			Assert.Equal(go.name.Contains("_1-pipe"), go.GetComponent<PipeScript>().b_isStartPipe);
			Assert.Equal(go.name.Contains(lastColumn), go.GetComponent<PipeScript>().b_isEndPipe);
		});

		Assert.True(ArcadePath.Join());
		Wait(4);
		int score = GameManager.Instance.score;
		Assert.True(score > 0);
		Assert.Equal("Score : " + score, Text("Score"));
		// Joined pipes are expected to be falling four seconds after the water ran through them.
		Assert.NotEmpty(GameManager.Instance.l_fallingPipes);

		Wait(GameManager.Instance.maxTime_Timer + 3);
		Assert.True(Find("ParticleExplosion").activeSelf);
		Assert.Equal("explosion", Find("Character").GetComponent<SkeletonAnimation>().AnimationName);
		Assert.True(Pause.isGameOver);
		Assert.Equal("Time's up!", Text("EndMessage"));
		Assert.Equal(score.ToString(), Text("EndScore"));
		Assert.Equal(score.ToString(), Text("EndHighScore"));
		Assert.Equal(score, SaveVar.Instance.prefHighScore.val);
		Assert.Contains("Leaderboards.submitScore com.renrivan.game.Plumber2.Leaderboard " + score, AndroidPlugin.Plugin.calls);
	}

	[Fact]
	public void PauseOpensFromTheButtonEscapeAndTheBackgroundResumesAndGoesHome()
	{
		SaveVar.Instance.prefTuto.val = "FFFF";
		OpenLevel("GameMode_Normal", 1);

		Tap("IG_Pause");
		Wait(0.5f);
		Assert.True(Pause.panelPause.activeSelf);
		Assert.True(GameManager.Instance.b_isPause);
		Tap("IGPause_NextLevel");
		Wait(0.5f);
		Assert.False(Pause.panelPause.activeSelf);
		Assert.False(GameManager.Instance.b_isPause);
		Assert.Equal(1, SaveVar.Instance.currentLevelName);

		Key(KeyCode.Escape);
		Wait(0.5f);
		Assert.True(Pause.panelPause.activeSelf);
		Assert.True(GameManager.Instance.b_isPause);
		Key(KeyCode.Escape);
		Wait(0.5f);
		Assert.False(GameManager.Instance.b_isPause);

		EngineLoop.SendApplicationPause(true);
		Wait(0.5f);
		Assert.True(Pause.panelPause.activeSelf);
		Assert.True(GameManager.Instance.b_isPause);
		Tap("IGPause_Home");
		Wait(1);
		Assert.Equal("Menu", Application.loadedLevelName);
	}

	// The banner per screen, and the rewarded video's second chance when time runs out.
	[Fact]
	public void BannersFollowTheScreensAndAWatchedVideoGivesASecondChance()
	{
		// The banner flags start out false, so each later check shows only what the screens
		// reached since then have switched on.
		for (int i = 0; i < 3; i++)
			AndroidPlugin.Zalrivia.banners[i] = false;
		SaveVar.Instance.prefTuto.val = "FFFF";
		Wait(4);
		Assert.Equal(new[] { false, false, false }, AndroidPlugin.Zalrivia.banners);
		SaveVar.Instance.prefFirstLaunch.val = false;
		Tap("Home_Play");
		Wait(0.5f);
		Assert.Equal(new[] { true, false, false }, AndroidPlugin.Zalrivia.banners);
		Tap("GameMode_HardMode");
		Wait(0.5f);
		Tap("Level-01");
		Wait(2);
		Assert.Equal(new[] { false, false, true }, AndroidPlugin.Zalrivia.banners);
		Tap("IG_Pause");
		Wait(0.5f);
		Assert.Equal(new[] { false, true, false }, AndroidPlugin.Zalrivia.banners);
		Tap("IGPause_NextLevel");
		Wait(0.5f);
		Assert.Equal(new[] { false, false, true }, AndroidPlugin.Zalrivia.banners);

		// With a video ready, time running out offers the rewarded video instead of a game over,
		// and a watched video must restart the timer with three creatures.
		Advertisement.MakeVideoReady(ShowResult.Finished);
		Wait(GameManager.Instance.maxTime_Timer + 4);
		Assert.True(Pause.isUnityAds);
		Assert.False(Pause.isGameOver);
		Tap("BTN_Yes");
		Wait(1);
		Assert.Contains("rewardedVideoZone Finished", Advertisement.shows);
		Assert.False(Pause.isGameOver);
		Assert.False(GameManager.Instance.b_isEnd);
		Assert.InRange(GameManager.Instance.f_timer, 0f, 2f);
		Assert.Equal(3, GameManager.Instance.creaturesDispo);
		Assert.Equal("yeux_ouverts", Find("Eyes1").GetComponent<UISprite>().spriteName);
		Assert.Equal(1f, Time.timeScale);
	}

	[Fact]
	public void CharacterAndCreaturesAnimateThroughAMenuAndAWonLevel()
	{
		SaveVar.Instance.prefTuto.val = "FFFF";
		OpenLevel("GameMode_Normal", 1);
		SkeletonAnimation character = Find("Character").GetComponent<SkeletonAnimation>();
		Wait(3);
		Assert.Equal("idle", character.AnimationName);
		Assert.True(character.loop);
		SolveLevel();
		Wait(10);
		Assert.Equal("victoire", character.AnimationName);
		Assert.False(character.loop);
		Assert.True(UIManager.Instance.creatures_save > 0);
		Assert.True(Pause.isGoodJob);
		Tap("IGPause_Home");
		Wait(5);
		Assert.Equal("Menu", Application.loadedLevelName);
		Assert.Empty(EngineLoop.Exceptions);
	}
}

// Joins one path of an arcade board by taps: every left tile is a start, every right one an end. Finds a way
// from a start through unblocked tiles to an end, each tile turned so that it opens where the way goes.
static class ArcadePath
{
	// Directions as PipeScript's lists hold them: 0 left, 2 right, 1 and 3 the rows beside.
	public static List<KeyValuePair<PipeScript, int[]>> Find()
	{
		// Start tiles are tried in board order, and the first complete way found is returned.
		foreach (GameObject go in LevelGenerator.Instance.l_allPipes)
		{
			PipeScript start = go.GetComponent<PipeScript>();
			if (start.b_isStartPipe)
			{
				// Water enters a start tile from the left, so the search begins with entry 0.
				List<KeyValuePair<PipeScript, int[]>> path = Search(start, 0, new HashSet<PipeScript>());
				if (path != null)
					return path;
			}
		}
		return null;
	}

	static List<KeyValuePair<PipeScript, int[]>> Search(PipeScript pipe, int entry, HashSet<PipeScript> visited)
	{
		if (pipe.isBlockedPipe || !visited.Add(pipe))
			return null;
		for (int exit = 0; exit < 4; exit++)
		{
			if (exit == entry || !CanOpen(pipe, entry, exit))
				continue;
			// A way ends only at an end tile that opens to the right with no neighbour beyond it.
			if (exit == 2 && pipe.b_isEndPipe && pipe.go_voisins[2] == null)
				return new List<KeyValuePair<PipeScript, int[]>> { new KeyValuePair<PipeScript, int[]>(pipe, new[] { entry, exit }) };
			GameObject next = pipe.go_voisins[exit];
			if (next == null)
				continue;
			// The neighbour is entered from the opposite side, so an exit of 2 (right) becomes an
			// entry of (2 + 2) % 4 = 0 (left).
			List<KeyValuePair<PipeScript, int[]>> rest = Search(next.GetComponent<PipeScript>(), (exit + 2) % 4, visited);
			if (rest != null)
			{
				// Each step is put in front of the rest of the way, so the list runs from start to
				// end.
				rest.Insert(0, new KeyValuePair<PipeScript, int[]>(pipe, new[] { entry, exit }));
				return rest;
			}
		}
		visited.Remove(pipe);
		return null;
	}

	static bool CanOpen(PipeScript pipe, int a, int b)
	{
		// Tries the four quarter turns of the tile's starting openings. For example, a straight
		// tile open at 0 and 2 can join a = 1 to b = 3 at turn 1, which reads slots 2 and 0.
		for (int turn = 0; turn < 4; turn++)
			if (pipe.i_initPipeNodePos[(a + turn) % 4] == 1 && pipe.i_initPipeNodePos[(b + turn) % 4] == 1)
				return true;
		return false;
	}

	// From the home screen into arcade; while the board has no way through, pause and replay for a new board.
	public static List<KeyValuePair<PipeScript, int[]>> Open()
	{
		EngineLoop.RunSeconds(4);
		SaveVar.Instance.prefFirstLaunch.val = false;
		Assert.True(Program.Tap("Home_Play"));
		EngineLoop.RunSeconds(0.5f);
		Assert.True(Program.Tap("GameMode_ArcadeMode"));
		EngineLoop.RunSeconds(3);
		List<KeyValuePair<PipeScript, int[]>> path = Find();
		// After ten new boards without a way through, NotNull fails the test.
		for (int board = 0; board < 10 && path == null; board++)
		{
			Assert.True(Program.Tap("IG_Pause"));
			EngineLoop.RunSeconds(0.5f);
			Assert.True(Program.Tap("IGPause_Replay"));
			EngineLoop.RunSeconds(2);
			path = Find();
		}
		Assert.NotNull(path);
		return path;
	}

	// Taps the tiles of a way until the water runs (GameManager.b_isEnd); false when no way was found.
	public static bool Join()
	{
		List<KeyValuePair<PipeScript, int[]>> path = Find();
		if (path == null)
			return false;
		foreach (KeyValuePair<PipeScript, int[]> step in path)
		{
			// Four taps bring a tile back to where it started, so four is the most that can help;
			// tapping stops as soon as the water runs.
			for (int turn = 0; turn < 4 && !GameManager.Instance.b_isEnd; turn++)
			{
				// step.Value holds the entry and the exit, and the tile is done once both are
				// open.
				if (step.Value.All(d => step.Key.i_currentPipeNodePos[d] == 1))
					break;
				Assert.True(Program.Tap(step.Key.name));
				// Up to 20 frames after each tap let the quarter turn finish before the openings
				// are read again.
				for (int f = 0; f < 20 && !GameManager.Instance.b_isEnd; f++)
					EngineLoop.RunSeconds(EngineLoop.FrameTime);
			}
		}
		return GameManager.Instance.b_isEnd;
	}
}
