/*
 * Drives the Play Games features through taps and checks the account state read back with
 * PlayGamesAccount.Load() and the calls recorded in Plugin.calls. The first test signs out and
 * back in from the panel, following the button colours and the score and achievement submissions.
 * The second checks that level stats go to cloud slot 0, are merged back on restart and are
 * cleared from the settings.
 */
using System.Text;
using AndroidPlugin;
using UnityEngine;
using Xunit;

public class PlayGamesTests : GameTest
{
	const string Board = "com.renrivan.game.Plumber2.Leaderboard";

	static Color ColorOf(string name) { return Find(name).GetComponent<UISprite>().color; }

	[Fact]
	public void SignsInAtFirstLaunchAndThePanelSignsOutAndInUnlocksAndSubmits()
	{
		Color green = new Color(173f / 255f, 207f / 255f, 74f / 255f);
		Color grey = new Color(153f / 255f, 153f / 255f, 153f / 255f);
		// Buttons that need a sign-in are drawn at half grey with 0.7 alpha.
		Color dimmed = new Color(0.5f, 0.5f, 0.5f, 0.7f);
		Wait(4);
		Assert.True(PlayGamesAccount.Load().signedIn);
		Assert.Equal("Sign out", HomeManager.Instance.labelConnexion.text);

		Tap("Home_PlayServices");
		Wait(0.5f);
		Assert.Equal(green, ColorOf("PlayGames_Connect"));
		Assert.Equal(Color.white, ColorOf("PlayGames_Achievements"));
		// Cleared so that the next check sees only the calls from these two taps.
		Plugin.calls.Clear();
		Tap("PlayGames_Achievements");
		Tap("PlayGames_Leaderboards");
		// FindAll keeps the recorded order, so this also requires that nothing else was shown.
		Assert.Equal(new[] { "Achievements.show", "Leaderboards.showAll" }, Plugin.calls.FindAll(c => c.Contains(".show")));

		Tap("PlayGames_Connect");
		Wait(0.5f);
		Assert.False(PlayGamesAccount.Load().signedIn);
		Assert.Equal("Sign in", Text("LabelConnexion"));
		Assert.Equal(grey, ColorOf("PlayGames_Connect"));
		Assert.Equal(dimmed, ColorOf("PlayGames_Achievements"));
		Assert.Equal(dimmed, ColorOf("PlayGames_Leaderboards"));

		// signed in again, the cloud progress loaded on sign-in brings the local high score to the one board
		SaveVar.Instance.prefHighScore.val = 1234;
		Tap("PlayGames_Connect");
		Wait(0.5f);
		Assert.True(PlayGamesAccount.Load().signedIn);
		Assert.Equal("Sign out", Text("LabelConnexion"));
		Assert.Equal(green, ColorOf("PlayGames_Connect"));
		Assert.Equal(Color.white, ColorOf("PlayGames_Leaderboards"));
		Assert.Equal(1234, Assert.Contains(Board, PlayGamesAccount.Load().leaderboards));
		Assert.Single(PlayGamesAccount.Load().leaderboards);

		Tap("Menu_Back");
		Wait(0.5f);
		Tap("Home_MoreGames");
		Assert.Contains("Achievements.unlock com.renrivan.game.Plumber2.Achievement.MoreGames", Plugin.calls);
		Assert.Contains("com.renrivan.game.Plumber2.Achievement.MoreGames", PlayGamesAccount.Load().achievements);
	}

	static string CloudSlot() { return Encoding.UTF8.GetString(PlayGamesAccount.Load().state(0)); }

	[Fact]
	public void ProgressGoesToTheCloudIsMergedFromItAndTheSettingsResetIt()
	{
		SaveVar.Instance.prefTuto.val = "FFFF";
		SaveVar.Instance.prefLevelsStats[2] = "FTFFF";
		OpenLevel("GameMode_Normal", 3);
		SolveLevel();
		Wait(10);
		string won = SaveVar.Instance.prefLevelsStats[3];
		Assert.Contains('T', won.Substring(1));
		string cloud = CloudSlot();
		// There are 240 entries of five characters (two modes times six chapters of 20 levels),
		// then "|" and the high score, giving 1202 characters.
		Assert.Equal(2 * 6 * 20 * 5 + 2, cloud.Length);
		Assert.Equal(won, cloud.Substring(2 * 5, 5));
		Assert.EndsWith("|0", cloud);

		// another device won level 7 and scored 5000 in arcade
		string other = cloud.Substring(0, 6 * 5) + "FFFFT" + cloud.Substring(7 * 5, 233 * 5) + "|5000";
		GameServices.AppState.updateImmediate(0, Encoding.UTF8.GetBytes(other));
		Restart();
		Wait(4);
		Assert.Equal("FFFFT", SaveVar.Instance.prefLevelsStats[7]);
		// The merge leaves the local win on level 3 as it was.
		Assert.Equal(won, SaveVar.Instance.prefLevelsStats[3]);
		Assert.Equal(5000, SaveVar.Instance.prefHighScore.val);

		Tap("Home_Settings");
		Wait(0.5f);
		Tap("Settings_ResetCloud");
		Assert.Null(PlayGamesAccount.Load().state(0));
	}
}
