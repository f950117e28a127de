using System;
using System.Linq;
using UnityEngine;
using Xunit;

// The menus, each played from the home screen as a player reaches it.
public class MenuTests : GameTest
{
	/// <summary>
	/// A missing object counts as not shown, and so does one under an inactive parent, since
	/// activeInHierarchy is what gets checked.
	/// </summary>
	static bool Shown(string name) { GameObject go = Find(name); return go != null && go.activeInHierarchy; }

	static AudioSource MenuMusic()
	{
		// Returns null when no source carries the menu clip, which a restart with the sound off
		// can cause.
		return SoundEventManager.I.GetComponents<AudioSource>().FirstOrDefault(s => s.clip != null && s.clip.name == "music_menu");
	}

	// On a later launch Play opens the modes panel; the link buttons reach the plugin and the browser.
	[Fact]
	public void LaterPlayOpensTheModesAndTheLinksLeaveTheGame()
	{
		// With the first-launch flag cleared, Play goes to the modes panel.
		SaveVar.Instance.prefFirstLaunch.val = false;
		Wait(4);
		// Cleared so the assertion below sees only the calls made by these taps.
		AndroidPlugin.Plugin.calls.Clear();
		Tap("Home_MoreGames");
		Tap("Home_Newsletter");
		Assert.Contains("showMoreGames", AndroidPlugin.Plugin.calls);
		Assert.Contains(EngineLoop.OpenedURLs, url => url.Contains("quid=nl"));

		Tap("Home_Play");
		Wait(0.5f);
		Assert.Equal("Menu", Application.loadedLevelName);
		Assert.True(Shown("PanelModes"));
		Assert.False(Shown("PanelHome"));
	}

	// Escape on the home screen asks before quitting; No goes back home and nothing quits.
	[Fact]
	public void EscapeOnHomeAsksToQuitAndNoGoesBack()
	{
		Wait(4);
		Key(KeyCode.Escape);
		Wait(0.5f);
		Assert.True(Shown("PanelQuit"));
		Assert.False(Shown("PanelHome"));
		Tap("HomeQuit_No");
		Wait(0.5f);
		Assert.True(Shown("PanelHome"));
		Assert.False(Shown("PanelQuit"));
		Assert.False(EngineLoop.QuitRequested);
	}

	// The chapter's 20 levels with locks and creature marks from the saved results, the arrow to the next
	// chapter, and the lock message on a locked level.
	[Fact]
	public void LevelSelectShowsTheChapterFromTheSavedResults()
	{
		// The first character is the lock (F open, T locked), and each later T is a creature mark.
		// "FTTFF" has two marks, so the icon is icon_02.
		SaveVar.Instance.prefLevelsStats[1] = "FTTFF";
		OpenLevelSelect("GameMode_Normal");
		Assert.Equal("Chapter 1", Text("LabelChapter"));
		for (int level = 1; level <= 20; level++)
			Assert.True(Shown("Level-" + level.ToString("D2")), "no level button " + level);
		Assert.Equal("SPR_ui_level_icon_02", Find("Level-01").GetComponent<UISprite>().spriteName);
		// Level 2 opens because level 1 has a mark; level 3 stays locked because level 2 has none.
		Assert.False(Find("Level-01").transform.Find("Lock").gameObject.activeSelf);
		Assert.False(Find("Level-02").transform.Find("Lock").gameObject.activeSelf);
		Assert.True(Find("Level-03").transform.Find("Lock").gameObject.activeSelf);

		Tap("R_arrow");
		Wait(0.5f);
		Assert.Equal("Chapter 2", Text("LabelChapter"));
		Assert.True(Shown("Level-21"));

		// Level 23 is locked because level 22 has no mark. The message grows in, and two seconds
		// later the game is still on the menu.
		Tap("Level-23");
		Wait(0.5f);
		Assert.True(LevelsMenu.Instance.lockMessage.transform.localScale.x > 0.5f);
		Wait(2);
		Assert.Equal("Menu", Application.loadedLevelName);
	}

	// The settings button brings all the tutorials back.
	[Fact]
	public void ResetTutorialsFromSettings()
	{
		// One flag per tutorial; the reset turns every F back to T.
		SaveVar.Instance.prefTuto.val = "FFFF";
		Wait(4);
		Tap("Home_Settings");
		Wait(0.5f);
		Tap("Settings_ResetTuto");
		Wait(0.5f);
		Assert.Equal("TTTT", SaveVar.Instance.prefTuto.val);
		Assert.True(Find("ResetTutoMessage").transform.localScale.x > 0.5f);
	}

	// Level 2 shows the creatures tutorial, which holds the game until OK.
	[Fact]
	public void LevelTwoShowsTheCreaturesTutorialUntilOk()
	{
		// Only the second tutorial flag is T, and level 1 has a mark, so level 2 is open.
		SaveVar.Instance.prefTuto.val = "FTFF";
		SaveVar.Instance.prefLevelsStats[1] = "FTFFF";
		OpenLevel("GameMode_Normal", 2);
		Wait(2);
		Assert.True(GameManager.Instance.s_pausePanel.isTuto);
		Assert.Equal("SPR_ui_beast_alive", Find("TutoSprite").GetComponent<UISprite>().spriteName);
		Assert.NotEqual("", Text("TutoTitle"));
		Tap("Tuto_btnOK");
		Wait(2);
		Assert.False(GameManager.Instance.s_pausePanel.isTuto);
		// The tutorial holds the game while it is shown; after OK, time must run at full speed
		// again.
		Assert.Equal(1f, Time.timeScale);
	}

	// The settings checkbox switches the sound off: saved, its sprites, the menu music stops.
	[Fact]
	public void SoundCheckboxSwitchesTheMusicOff()
	{
		Wait(4);
		// Checked first, so the last assertion proves it was the checkbox that stopped the music.
		Assert.True(MenuMusic().isPlaying);
		Tap("Home_Settings");
		Wait(0.5f);
		Assert.True(Find("SoundOn").GetComponent<UISprite>().enabled);
		Tap("Settings_Sound");
		Wait(0.5f);
		Assert.False(SaveVar.Instance.prefSounds.val);
		Assert.False(Find("SoundOn").GetComponent<UISprite>().enabled);
		Assert.True(Find("SoundOff").GetComponent<UISprite>().enabled);
		Assert.False(MenuMusic().isPlaying);
	}

	// A saved result, the sound off and the last chapter are there again when the game is reopened.
	[Fact]
	public void ProgressSurvivesARestart()
	{
		Wait(4);
		Tap("Home_Settings");
		Wait(0.5f);
		Tap("Settings_Sound");
		// One mark at level 21 gives icon_01 and opens level 22 after the restart.
		SaveVar.Instance.prefLevelsStats[21] = "FFTFF";
		SaveVar.Instance.prefLastChapterN.val = 2;

		Restart();
		OpenLevelSelect("GameMode_Normal");
		Assert.False(SaveVar.Instance.prefSounds.val);
		// With the sound off the menu source may never be created, so a missing source also
		// passes.
		Assert.True(MenuMusic() == null || !MenuMusic().isPlaying);
		Assert.Equal("Chapter 2", Text("LabelChapter"));
		Assert.Equal("SPR_ui_level_icon_01", Find("Level-21").GetComponent<UISprite>().spriteName);
		Assert.False(Find("Level-22").transform.Find("Lock").gameObject.activeSelf);
	}

	// The tenth game opens the rate dialog; once the player says never, no game asks again.
	[Fact]
	public void TheTenthGameAsksForARating()
	{
		// Nine games are saved, so the restart counts the tenth. The static total is read first
		// because it keeps counting across restarts.
		SaveVar.Instance.prefNumberGame.val = 9;
		int shown = DialogBoxDemoControlScript.shownTotal;
		Restart();
		Wait(1);
		Assert.Equal(shown + 1, DialogBoxDemoControlScript.shownTotal);
		Assert.True(Shown("RateDialog"));
		Tap("RateNever");
		Assert.False(Shown("RateDialog"));

		SaveVar.Instance.prefNumberGame.val = 19;
		Restart();
		Wait(1);
		// The total is still only one higher, because choosing never stops the dialog on the
		// twentieth game.
		Assert.Equal(shown + 1, DialogBoxDemoControlScript.shownTotal);
		Assert.False(Shown("RateDialog"));
	}

	// The cheat buttons of the level menu: cheat mode, complete the chapter, reset all.
	[Fact]
	public void CheatButtonsCompleteAndResetTheChapter()
	{
		// cheatMode is static; the finally turns it off so later tests start without it.
		try
		{
			OpenLevelSelect("GameMode_Normal");
			Tap("CheatMode");
			Assert.True(SaveVar.cheatMode);
			Assert.True(Find("CheatMode").transform.Find("Checker").gameObject.activeSelf);

			Tap("CompleteLvlN");
			for (int level = 1; level <= 20; level++)
				Assert.Equal("FTTTT", SaveVar.Instance.prefLevelsStats[level]);
			Assert.Equal("SPR_ui_level_icon_04", Find("Level-20").GetComponent<UISprite>().spriteName);

			Tap("ResetAll");
			// Level 1 stays open, so only levels 2..20 go back to "TFFFF".
			for (int level = 2; level <= 20; level++)
				Assert.Equal("TFFFF", SaveVar.Instance.prefLevelsStats[level]);
			Assert.True(Find("Level-20").transform.Find("Lock").gameObject.activeSelf);

			// the extra chapter, levels 2101..2120, shows its marks at once too
			for (int chapter = 1; chapter < 6; chapter++)
			{
				Tap("R_arrow");
				Wait(1);
			}
			Tap("CompleteLvlN");
			Assert.Equal("FTTTT", SaveVar.Instance.prefLevelsStats[2120]);
			Assert.Equal("SPR_ui_level_icon_04", Find("Level-120").GetComponent<UISprite>().spriteName);
			Assert.False(Find("Level-120").transform.Find("Lock").gameObject.activeSelf);
		}
		finally
		{
			SaveVar.cheatMode = false;
		}
	}

	// Going to the background schedules the seven reminders, with their texts filled in.
	[Fact]
	public void BackgroundSchedulesTheSevenReminders()
	{
		Wait(1);
		// Cleared first so only what the pause schedules is counted.
		UnityEngine.iOS.NotificationServices.CancelAllLocalNotifications();
		EngineLoop.SendApplicationPause(true);
		Wait(0.1f);
		UnityEngine.iOS.LocalNotification[] notifications = UnityEngine.iOS.NotificationServices.scheduledLocalNotifications;
		// Rounded because DateTime.Now is read after scheduling, so a reminder set one day ahead
		// reads about 0.99 days.
		Assert.Equal(new[] { 1, 3, 7, 14, 21, 28, 35 },
			notifications.Select(n => (int)Math.Round((n.fireDate - DateTime.Now).TotalDays)).ToArray());
		Assert.All(notifications, n => Assert.Contains("Plumber 2", n.alertBody));
		// The game's name must have replaced the placeholder.
		Assert.All(notifications, n => Assert.DoesNotContain("%1s", n.alertBody));
	}

	// The quit panel's "More games from" label speaks the device language.
	[Fact]
	public void MoreGamesFromSpeaksTheDeviceLanguage()
	{
		string[] variables = { "LANGUAGE", "LC_ALL", "LANG" };
		string[] saved = variables.Select(Environment.GetEnvironmentVariable).ToArray();
		try
		{
			// LANGUAGE and LC_ALL take precedence over LANG in POSIX locale lookup, so both are
			// cleared for the French setting to be used.
			Environment.SetEnvironmentVariable("LANGUAGE", null);
			Environment.SetEnvironmentVariable("LC_ALL", null);
			Environment.SetEnvironmentVariable("LANG", "fr_FR.UTF-8");
			// The restart makes the game start up again under the new locale.
			Restart();
			Wait(4);
			Key(KeyCode.Escape);
			Wait(0.5f);
			Assert.Equal("Plus de jeux de", Text("MoreGamesFrom"));
		}
		finally
		{
			// Restored as found, null included, so later tests keep the runner's locale.
			for (int i = 0; i < variables.Length; i++)
				Environment.SetEnvironmentVariable(variables[i], saved[i]);
		}
	}

	// The plugin's app of the day reaches the promo button.
	[Fact]
	public void AppOfTheDayReachesTheButton()
	{
		try
		{
			// A static plugin field; the finally clears it so the tests after this one don't see
			// it.
			AndroidPlugin.Zalrivia.appOfTheDay = "key";
			Restart();
			Wait(1);
			Assert.Equal("key", Find("NGUIButtonAppOfTheDayAndroid").GetComponent<AppOfTheDay>().key);
		}
		finally
		{
			AndroidPlugin.Zalrivia.appOfTheDay = null;
		}
	}
}
