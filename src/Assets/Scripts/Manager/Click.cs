/*
 * Routes every clickable UI button in the menu and in-game scenes to its action through one
 * OnClick handler, picking a branch from the inspector-set type field. Most branches first check a
 * guard so that clicks made while a panel is fading or a button is animating are ignored, then
 * play a click sound if sounds are on, perform the action, and send a tracking event. Menu buttons
 * drive HomeManager panels and LevelsMenu, in-game buttons drive GameManager and its pause panel,
 * and all persistent settings go through SaveVar. SelectLevel, loadLevel and SoundParametter are
 * helpers for the branches that need more than a single call.
 */
using UnityEngine;

public class Click : MonoBehaviour {
	/// <summary>
	/// Set per button in the inspector; it is the only input OnClick switches on, so a button with
	/// the wrong value runs another button's action.
	/// </summary>
	public EnumButtonType type;

	void Start () {
	}

	void Update () {
	}

	/// <summary>
	/// Menu-scene branches act only when HomeManager's current panel has alpha exactly 1, and
	/// in-game branches act only when this button's TweenScale is not running, so clicks during a
	/// fade or scale animation are dropped.
	/// </summary>
	public void OnClick() {
		switch (type) {
		case EnumButtonType.IGPause_Home:
			// TweenScale stays enabled while the button's scale animation plays; the action runs
			// only once it has stopped.
			if (!GetComponent<TweenScale>().enabled) {
				if (SaveVar.Instance.prefSounds.val)
					SoundEventManager.I.Play(GameManager.Instance.refBack, 0f);
				// Time.timeScale is global and is not reset by loading a scene, so a paused game
				// would otherwise leave the menu frozen.
				if (Time.timeScale != 1f)
					Time.timeScale = 1f;
				Application.LoadLevel("Menu");
				PluginScript.Instance.track("ingame/pause/home");
			}
			break;
		case EnumButtonType.IGPause_NextLevel:
			if (!GetComponent<TweenScale>().enabled) {
				if (SaveVar.Instance.prefSounds.val)
					SoundEventManager.I.Play(GameManager.Instance.refClick, 0f);
				GameManager.Instance.NextLevel();
			}
			break;
		case EnumButtonType.IGPause_Replay:
			if (!GetComponent<TweenScale>().enabled) {
				if (SaveVar.Instance.prefSounds.val)
					SoundEventManager.I.Play(GameManager.Instance.refClick, 0f);
				// The pause panel flags pick the event label: game-over is checked first, then
				// good-job, and a plain pause is the fallback, so the same Replay call is tracked
				// under three names.
				if (GameManager.Instance.s_pausePanel.isGameOver)
					PluginScript.Instance.track("ingame/gameover/retry");
				else if (GameManager.Instance.s_pausePanel.isGoodJob)
					PluginScript.Instance.track("ingame/goodjob/retry");
				else
					PluginScript.Instance.track("ingame/pause/retry");
				GameManager.Instance.Replay();
			}
			break;
		case EnumButtonType.IGPause_Settings:
			break;
		case EnumButtonType.IG_Pause:
			// Pause opens only when both the loading panel and the pause background are fully
			// transparent, so it can't be stacked on a loading screen or an already open pause.
			if (GameManager.Instance.s_pausePanel.BGloading.GetComponent<UIPanel>().alpha == 0f && GameManager.Instance.s_pausePanel.background.GetComponent<UITexture>().alpha == 0f) {
				if (SaveVar.Instance.prefSounds.val)
					SoundEventManager.I.Play(GameManager.Instance.refClick, 0f);
				GameManager.Instance.Show_Pause();
				PluginScript.Instance.track("ingame/pause");
			}
			break;
		case EnumButtonType.GameMode_Normal:
			// Alpha exactly 1 means the current panel has finished fading in; a click during a
			// panel transition does nothing.
			if (HomeManager.Instance._currentPanel.GetComponent<UIPanel>().alpha == 1f) {
				if (SaveVar.Instance.prefSounds.val)
					SoundEventManager.I.Play(HomeManager.Instance.refPage, 0f);
				HomeManager.Instance.ShowPanel(HomeManager.Instance.panelLevels);
				// The difficulty letter and the last chapter saved for that mode are set before
				// ChargePanel, which receives them as its arguments.
				LevelsMenu.Instance.difficulty = "N";
				LevelsMenu.Instance.chapter = SaveVar.Instance.prefLastChapterN.val;
				LevelsMenu.Instance.ChargePanel(LevelsMenu.Instance.difficulty, LevelsMenu.Instance.chapter);
				PluginScript.Instance.track("home/normal");
			}
			break;
		case EnumButtonType.GameMode_HardMode:
			if (HomeManager.Instance._currentPanel.GetComponent<UIPanel>().alpha == 1f) {
				if (SaveVar.Instance.prefSounds.val)
					SoundEventManager.I.Play(HomeManager.Instance.refPage, 0f);
				HomeManager.Instance.ShowPanel(HomeManager.Instance.panelLevels);
				LevelsMenu.Instance.difficulty = "H";
				LevelsMenu.Instance.chapter = SaveVar.Instance.prefLastChapterH.val;
				LevelsMenu.Instance.ChargePanel(LevelsMenu.Instance.difficulty, LevelsMenu.Instance.chapter);
				PluginScript.Instance.track("home/timeattack");
			}
			break;
		case EnumButtonType.GameMode_ArcadeMode:
			if (HomeManager.Instance._currentPanel.GetComponent<UIPanel>().alpha == 1f) {
				if (SaveVar.Instance.prefSounds.val)
					SoundEventManager.I.Play(HomeManager.Instance.refClick, 0f);
				// Arcade parameters are written to SaveVar before GoIG starts the game, so the
				// in-game scene reads arcade settings rather than those of a previous level.
				SaveVar.Instance.ArcadeMode_parameters();
				HomeManager.Instance.GoIG(2, 0);
			}
			break;
		case EnumButtonType.Menu_Back:
			if (HomeManager.Instance._currentPanel.GetComponent<UIPanel>().alpha == 1f) {
				if (SaveVar.Instance.prefSounds.val)
					SoundEventManager.I.Play(HomeManager.Instance.refBack, 0f);
				HomeManager.Instance.ShowPanel(HomeManager.Instance._backPanel);
				PluginScript.Instance.track("home/back");
			}
			break;
		case EnumButtonType.Home_Play:
			if (HomeManager.Instance._currentPanel.GetComponent<UIPanel>().alpha == 1f) {
				if (SaveVar.Instance.prefSounds.val)
					SoundEventManager.I.Play(HomeManager.Instance.refClick, 0f);
				// On the first launch, with the first tutorial flag still "T", Play skips the mode
				// panel and starts the first normal-mode level directly through the Loading scene.
				if (SaveVar.Instance.prefTuto.val.Substring(0, 1) == "T" && SaveVar.Instance.prefFirstLaunch.val) {
					SaveVar.Instance.Change_XPipes(1);
					SaveVar.Instance.Change_NumberRotate(1);
					SaveVar.Instance.Change_YPipes(1);
					SaveVar.Instance.ChangeDeviations(1);
					// Level 1 is both the current index and the displayed name, and nextLevel is
					// set one ahead to 2.
					SaveVar.Instance.currentLevel = 1;
					SaveVar.Instance.currentLevelName = 1;
					SaveVar.Instance.nextLevel = 2;
					SaveVar.Instance.isNormalMode = true;
					SaveVar.Instance.isHardMode = false;
					SaveVar.Instance.isArcadeMode = false;
					// hidePub is called with 0, 1 and 2 before the scene change.
					PluginScript.Instance.hidePub(0);
					PluginScript.Instance.hidePub(1);
					PluginScript.Instance.hidePub(2);
					Application.LoadLevel("Loading");
					// Clearing the first-launch flag means every later Play press takes the else
					// branch and opens the mode panel.
					SaveVar.Instance.prefFirstLaunch.val = false;
				} else {
					HomeManager.Instance.ShowPanel(HomeManager.Instance.panelModes);
				}
				PluginScript.Instance.track("home/play");
			}
			break;
		case EnumButtonType.Home_MoreGames:
			if (HomeManager.Instance._currentPanel.GetComponent<UIPanel>().alpha == 1f) {
				if (SaveVar.Instance.prefSounds.val)
					SoundEventManager.I.Play(HomeManager.Instance.refClick, 0f);
				PluginScript.Instance.track("home/moregames");
				AchievementsManager.Instance.Show_Achievement(AchievementsManager.Achievement.A_MoreGames);
				PluginScript.Instance.showMoreGames();
			}
			break;
		case EnumButtonType.Home_AOTD:
			if (HomeManager.Instance._currentPanel.GetComponent<UIPanel>().alpha == 1f && SaveVar.Instance.prefSounds.val)
				SoundEventManager.I.Play(HomeManager.Instance.refClick, 0f);
			break;
		case EnumButtonType.Home_PlayServices:
			if (HomeManager.Instance._currentPanel.GetComponent<UIPanel>().alpha == 1f) {
				if (SaveVar.Instance.prefSounds.val)
					SoundEventManager.I.Play(HomeManager.Instance.refClick, 0f);
				HomeManager.Instance.ShowPanel(HomeManager.Instance.panelPlayGames);
				PluginScript.Instance.track("home/playgames");
			}
			break;
		case EnumButtonType.Home_Facebook:
			if (HomeManager.Instance._currentPanel.GetComponent<UIPanel>().alpha == 1f) {
				if (SaveVar.Instance.prefSounds.val)
					SoundEventManager.I.Play(HomeManager.Instance.refClick, 0f);
				PluginScript.Instance.track("home/facebook");
				AchievementsManager.Instance.Show_Achievement(AchievementsManager.Achievement.A_Social);
				PluginScript.Instance.showMagmaFacebook();
			}
			break;
		case EnumButtonType.Home_Share:
			if (HomeManager.Instance._currentPanel.GetComponent<UIPanel>().alpha == 1f) {
				if (SaveVar.Instance.prefSounds.val)
					SoundEventManager.I.Play(HomeManager.Instance.refClick, 0f);
				PluginScript.Instance.track("home/share");
				AchievementsManager.Instance.Show_Achievement(AchievementsManager.Achievement.A_Share);
				// The translated share text has its placeholders replaced by the translated app
				// name and the plugin's share link, and the subject and title get the app name
				// too.
				string appName = TextManager.translate["app_name"];
				PluginScript.Instance.share(TextManager.translate["res_share"].Replace("%1s", appName).Replace("%2s", PluginScript.Instance.googlshare),
					TextManager.translate["share_subject"].Replace("%1s", appName),
					TextManager.translate["share_title"].Replace("%1s", appName),
					PluginScript.Instance.minipage);
			}
			break;
		case EnumButtonType.Home_Newsletter:
			if (HomeManager.Instance._currentPanel.GetComponent<UIPanel>().alpha == 1f) {
				if (SaveVar.Instance.prefSounds.val)
					SoundEventManager.I.Play(HomeManager.Instance.refClick, 0f);
				PluginScript.Instance.track("home/newsletter");
				Application.OpenURL("http://m.gamestudio.example/redir.aspx?quid=nl&os=Android&source=Plumber2");
			}
			break;
		case EnumButtonType.Home_Settings:
			if (HomeManager.Instance._currentPanel.GetComponent<UIPanel>().alpha == 1f) {
				if (SaveVar.Instance.prefSounds.val)
					SoundEventManager.I.Play(HomeManager.Instance.refClick, 0f);
				HomeManager.Instance.ShowPanel(HomeManager.Instance.panelSettings);
				PluginScript.Instance.track("home/settings");
			}
			break;
		case EnumButtonType.Home_Shop:
			if (HomeManager.Instance._currentPanel.GetComponent<UIPanel>().alpha == 1f) {
				if (SaveVar.Instance.prefSounds.val)
					SoundEventManager.I.Play(HomeManager.Instance.refClick, 0f);
				Debug.Log("Shop");
			}
			break;
		case EnumButtonType.SelectLevel_right:
			// Right and left arrows both call SelectLevel, which tells them apart by the
			// GameObject name, not by this type.
			if (HomeManager.Instance._currentPanel.GetComponent<UIPanel>().alpha == 1f)
				SelectLevel();
			break;
		case EnumButtonType.SelectLevel_left:
			if (HomeManager.Instance._currentPanel.GetComponent<UIPanel>().alpha == 1f)
				SelectLevel();
			break;
		case EnumButtonType.loadLevel:
			if (HomeManager.Instance._currentPanel.GetComponent<UIPanel>().alpha == 1f) {
				if (SaveVar.Instance.prefSounds.val)
					SoundEventManager.I.Play(HomeManager.Instance.refClick, 0f);
				// The click sound plays here even for a locked level, before loadLevel decides
				// between loading and showing the lock message.
				loadLevel();
			}
			break;
		case EnumButtonType.HomeQuit_Yes:
			if (HomeManager.Instance._currentPanel.GetComponent<UIPanel>().alpha == 1f) {
				if (SaveVar.Instance.prefSounds.val)
					SoundEventManager.I.Play(HomeManager.Instance.refClick, 0f);
				Application.Quit();
				PluginScript.Instance.track("home/quit/yes");
			}
			break;
		case EnumButtonType.HomeQuit_No:
			if (HomeManager.Instance._currentPanel.GetComponent<UIPanel>().alpha == 1f) {
				if (SaveVar.Instance.prefSounds.val)
					SoundEventManager.I.Play(HomeManager.Instance.refBack, 0f);
				HomeManager.Instance.ShowPanel(HomeManager.Instance._backPanel);
				PluginScript.Instance.track("home/quit/no");
			}
			break;
		case EnumButtonType.Settings_Sound:
			SoundParametter();
			break;
		case EnumButtonType.IGPause_Back:
			break;
		case EnumButtonType.Settings_RemoveAds:
			Debug.Log("Remove Ads");
			if (SaveVar.Instance.prefSounds.val)
				SoundEventManager.I.Play(HomeManager.Instance.refClick, 0f);
			break;
		case EnumButtonType.Settings_RestorePurchase:
			Debug.Log("Restore Purchase");
			if (SaveVar.Instance.prefSounds.val)
				SoundEventManager.I.Play(HomeManager.Instance.refClick, 0f);
			break;
		case EnumButtonType.Home_ButtonLock:
			LevelsMenu.Instance.InstantKill_LockMessage();
			break;
		case EnumButtonType.Home_OtherGames:
			if (HomeManager.Instance._currentPanel.GetComponent<UIPanel>().alpha == 1f) {
				if (SaveVar.Instance.prefSounds.val)
					SoundEventManager.I.Play(HomeManager.Instance.refClick, 0f);
				PluginScript.Instance.track("home/quit/othergames");
				AchievementsManager.Instance.Show_Achievement(AchievementsManager.Achievement.A_MoreGames);
				PluginScript.Instance.showOtherGames();
			}
			break;
		case EnumButtonType.Settings_ResetTuto:
			if (HomeManager.Instance._currentPanel.GetComponent<UIPanel>().alpha == 1f) {
				if (SaveVar.Instance.prefSounds.val)
					SoundEventManager.I.Play(HomeManager.Instance.refClick, 0f);
				// Resetting to the default value makes the tutorials show again; the message is
				// placed at this button's position.
				SaveVar.Instance.prefTuto.val = SaveVar.Instance.prefTuto.defaultValue;
				HomeManager.Instance.ShowResetTutoMessage(transform.position);
				PluginScript.Instance.track("home/settings/resettuto");
			}
			break;
		case EnumButtonType.PlayGames_Connect:
			if (HomeManager.Instance._currentPanel.GetComponent<UIPanel>().alpha == 1f) {
				// The same button toggles: when signed in it signs out and switches the panel off
				// at once; when signed out it only requests a sign-in and changes no panel here.
				if (AndroidPlugin.GameServices.isSignedIn()) {
					if (SaveVar.Instance.prefSounds.val)
						SoundEventManager.I.Play(HomeManager.Instance.refPage, 0f);
					PluginScript.Instance.track("home/playgames/signout");
					AndroidPlugin.GameServices.signOut();
					HomeManager.Instance.switchPlayGames(false);
				} else {
					if (SaveVar.Instance.prefSounds.val)
						SoundEventManager.I.Play(HomeManager.Instance.refClick, 0f);
					PluginScript.Instance.track("home/playgames/signin");
					AndroidPlugin.GameServices.signIn();
				}
			}
			break;
		case EnumButtonType.PlayGames_Achievements:
			if (HomeManager.Instance._currentPanel.GetComponent<UIPanel>().alpha == 1f) {
				if (AndroidPlugin.GameServices.isSignedIn()) {
					if (SaveVar.Instance.prefSounds.val)
						SoundEventManager.I.Play(HomeManager.Instance.refClick, 0f);
					PluginScript.Instance.track("home/playgames/achievements");
					AndroidPlugin.GameServices.Achievements.show();
				} else if (SaveVar.Instance.prefSounds.val) {
					SoundEventManager.I.Play(HomeManager.Instance.refPage, 0f);
				}
			}
			break;
		case EnumButtonType.PlayGames_Leaderboards:
			if (HomeManager.Instance._currentPanel.GetComponent<UIPanel>().alpha == 1f) {
				if (AndroidPlugin.GameServices.isSignedIn()) {
					if (SaveVar.Instance.prefSounds.val)
						SoundEventManager.I.Play(HomeManager.Instance.refClick, 0f);
					PluginScript.Instance.track("home/playgames/leaderboards");
					AndroidPlugin.GameServices.Leaderboards.showAll();
				} else if (SaveVar.Instance.prefSounds.val) {
					SoundEventManager.I.Play(HomeManager.Instance.refPage, 0f);
				}
			}
			break;
		case EnumButtonType.Settings_PrivacyPolicy:
			if (HomeManager.Instance._currentPanel.GetComponent<UIPanel>().alpha == 1f) {
				if (SaveVar.Instance.prefSounds.val)
					SoundEventManager.I.Play(HomeManager.Instance.refClick, 0f);
				PluginScript.Instance.track("home/settings/privacypolicy");
				Application.OpenURL("http://www.gamestudio.example/privacypolicy/");
			}
			break;
		case EnumButtonType.Home_ButtonResetTutoMessage:
			HomeManager.Instance.InstantKill_ResetTutoMessage();
			break;
		case EnumButtonType.Tuto_btnOK:
			// The tutorial OK button is also ignored while the game is paused, not only while its
			// scale tween runs.
			if (!GetComponent<TweenScale>().enabled && !GameManager.Instance.b_isPause) {
				if (SaveVar.Instance.prefSounds.val)
					SoundEventManager.I.Play(GameManager.Instance.refClick, 0f);
				GameManager.Instance.s_pausePanel.HideTuto();
			}
			break;
		case EnumButtonType.Settings_ResetCloud:
			if (HomeManager.Instance._currentPanel.GetComponent<UIPanel>().alpha == 1f)
				AndroidPlugin.GameServices.AppState.updateImmediate(0, new byte[0]);
			break;
		}
	}

	/// <summary>
	/// Moves the level menu one chapter forward or back, chosen by the object's name "R_arrow" or
	/// "L_arrow"; any other name does nothing.
	/// </summary>
	private void SelectLevel() {
		// The upper bound counts regular plus additional chapters: with 5 and 1, chapter 6 is the
		// last one the right arrow can reach, and chapter 1 the last for the left arrow.
		if (name == "R_arrow" && LevelsMenu.Instance.chapter < SaveVar.Instance.ChaptersPerMode + SaveVar.Instance.AdditionalChaptersPerMode) {
			if (SaveVar.Instance.prefSounds.val)
				SoundEventManager.I.Play(HomeManager.Instance.refPage, 0f);
			LevelsMenu.Instance.ChangeChapter(LevelsMenu.Instance.chapter, 1);
		} else if (name == "L_arrow" && LevelsMenu.Instance.chapter > 1) {
			if (SaveVar.Instance.prefSounds.val)
				SoundEventManager.I.Play(HomeManager.Instance.refPage, 0f);
			LevelsMenu.Instance.ChangeChapter(LevelsMenu.Instance.chapter, -1);
		}
	}

	/// <summary>
	/// Requires a Button_LevelChoice on the same GameObject; an unlocked level is loaded by its
	/// name and number.
	/// </summary>
	private void loadLevel() {
		Button_LevelChoice levelChoice = GetComponent<Button_LevelChoice>();
		if (!levelChoice.isLocked) {
			LevelsMenu.Instance.LoadLevel_IG(levelChoice.levelName, levelChoice.level);
		} else if (LevelsMenu.Instance.lockMessage.transform.position != transform.position || LevelsMenu.Instance.lockMessage.transform.localScale == Vector3.zero) {
			LevelsMenu.Instance.LockMessage(transform.position);
		}
	}

	/// <summary>
	/// Toggles the sound preference and applies it to the current scene; it works in both the
	/// "Menu" and "InGame" scenes and branches on the loaded scene name.
	/// </summary>
	private void SoundParametter() {
		SaveVar.Instance.prefSounds.val = !SaveVar.Instance.prefSounds.val;
		// The pause panel's sound display is updated only in the in-game scene, where GameManager
		// exists.
		if (Application.loadedLevelName == "InGame")
			GameManager.Instance.s_pausePanel.Sound(SaveVar.Instance.prefSounds.val);

		// The click sound plays only after sound was switched on, so turning sound off is silent;
		// the in-game ambience is started or stopped to match.
		if (SaveVar.Instance.prefSounds.val) {
			if (Application.loadedLevelName == "Menu") {
				SoundEventManager.I.Play(HomeManager.Instance.refClick, 0f);
			} else if (Application.loadedLevelName == "InGame") {
				SoundEventManager.I.Play(GameManager.Instance.refClick, 0f);
				if (!GameManager.Instance.AS_ambiance.isPlaying)
					GameManager.Instance.AS_ambiance.Play();
			}
		} else if (Application.loadedLevelName == "InGame" && GameManager.Instance.AS_ambiance.isPlaying) {
			GameManager.Instance.AS_ambiance.Stop();
		}
	}

	/// <summary>
	/// Values are explicit because Unity stores the type field of each button as this integer;
	/// renumbering would silently change what existing buttons do.
	/// </summary>
	public enum EnumButtonType {
		IG_Pause = 0,
		IGPause_Home = 1,
		IGPause_Settings = 2,
		IGPause_NextLevel = 3,
		IGPause_Replay = 4,
		Home_Play = 5,
		Home_Settings = 6,
		Home_MoreGames = 7,
		Home_Shop = 8,
		Menu_Back = 9,
		GameMode_Normal = 10,
		GameMode_HardMode = 11,
		GameMode_ArcadeMode = 12,
		SelectLevel_right = 13,
		SelectLevel_left = 14,
		loadLevel = 15,
		Home_AOTD = 16,
		Home_PlayServices = 17,
		Home_Facebook = 18,
		Home_Share = 19,
		Home_Newsletter = 20,
		HomeQuit_Yes = 21,
		HomeQuit_No = 22,
		Settings_Sound = 23,
		IGPause_Back = 24,
		Settings_RemoveAds = 25,
		Settings_RestorePurchase = 26,
		Home_ButtonLock = 27,
		Home_OtherGames = 28,
		PlayGames_Connect = 29,
		PlayGames_Achievements = 30,
		PlayGames_Leaderboards = 31,
		Settings_ResetTuto = 32,
		Settings_PrivacyPolicy = 33,
		Home_ButtonResetTutoMessage = 34,
		Tuto_btnOK = 35,
		UnityAds_btnYes = 36,
		UnityAds_btnNo = 37,
		Settings_ResetCloud = 38,
	}
}
