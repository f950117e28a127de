// The "Menu" scene: the objects kept across scenes (saved settings, plugin, sounds, achievements, cloud save),
// then the home screen's panels and HomeManager, in the order their Awake needs.
using UnityEngine;
using static Build;

/// <summary>
/// Builds the Menu scene in code. Load first creates the persistent managers, then each home-screen
/// panel. It finishes by creating HomeManager and passing it the panels, tweens and buttons
/// collected along the way.
/// </summary>
static class MenuScene
{
	public static void Load()
	{
		// Managers runs first, so the SaveVar object already exists when the sound checkbox below
		// reads SaveVar.Instance.prefSounds.
		Managers();

		GameObject root = Obj("UI Root", null);
		root.transform.localScale = Vector3.one * RootScale;
		GameObject cameraObject = Obj("Camera", root.transform);
		Camera(cameraObject, true);
		Transform ui = cameraObject.transform;

		// Every panel made with Panel starts at alpha 0 with a disabled 0 → 1 fade.
		GameObject home = Panel("PanelHome", ui);
		GameObject homeButtons = Obj("HomeButtons", home.transform);
		// Entry i of this array goes on pipe i + 1, so Pipe3 carries Home_Settings and Pipe6
		// carries Home_Share.
		Click.EnumButtonType[] homeTypes = {
			Click.EnumButtonType.Home_Play, Click.EnumButtonType.Home_PlayServices, Click.EnumButtonType.Home_Settings,
			Click.EnumButtonType.Home_MoreGames, Click.EnumButtonType.Home_Facebook, Click.EnumButtonType.Home_Share };
		TweenPosition[] pipes = new TweenPosition[6];
		TweenPosition[] buttonMoves = new TweenPosition[6];
		TweenScale[] buttonScales = new TweenScale[6];
		for (int i = 0; i < 6; i++)
		{
			GameObject pipe = Obj("Pipe" + (i + 1), homeButtons.transform, 0, -700);
			Sprite(pipe, "pipe_home");
			// Each pipe rises from −700 to 0 while its button moves from 0 to 120 on it, both over
			// 0.5 s. Both tweens are created enabled, so they play at once.
			pipes[i] = Move(pipe, new Vector3(0, -700, 0), Vector3.zero, 0.5f, true);
			GameObject button = Button(homeTypes[i], pipe.transform, 0, 120);
			buttonMoves[i] = Move(button, Vector3.zero, new Vector3(0, 120, 0), 0.5f, true);
			buttonScales[i] = button.GetComponent<TweenScale>();
			// Here the button's appear tween is turned on, unlike the disabled default that Button
			// sets.
			buttonScales[i].enabled = true;
		}
		Button(Click.EnumButtonType.Home_Newsletter, home.transform, -250, 500);
		Button(Click.EnumButtonType.Home_Shop, home.transform, 250, 500);
		// The app-of-the-day button is built by hand. It gets a Click type but no collider, no
		// appear tween and no ButtonScale, unlike Button.
		GameObject appOfTheDay = Obj("NGUIButtonAppOfTheDayAndroid", home.transform, 0, 500);
		Sprite(appOfTheDay, "BTN_aotd");
		appOfTheDay.AddComponent<Click>().type = Click.EnumButtonType.Home_AOTD;
		appOfTheDay.AddComponent<AppOfTheDay>();
		TitleCreature(home.transform);

		GameObject modes = Panel("PanelModes", ui);
		// The mode buttons are stacked at y 200, 0 and −200. The back button uses the same
		// bottom-left spot (−300, −550) on every sub-panel.
		Button(Click.EnumButtonType.GameMode_Normal, modes.transform, 0, 200);
		Button(Click.EnumButtonType.GameMode_HardMode, modes.transform, 0, 0);
		Button(Click.EnumButtonType.GameMode_ArcadeMode, modes.transform, 0, -200);
		Button(Click.EnumButtonType.Menu_Back, modes.transform, -300, -550);

		GameObject levels = Panel("PanelLevels", ui);
		LevelsPanel(levels);

		GameObject settings = Panel("PanelSettings", ui);
		GameObject sound = Obj("Settings_Sound", settings.transform, 0, 300);
		sound.AddComponent<UIToggle>();
		SoundCheckBox checkBox = sound.AddComponent<SoundCheckBox>();
		// The checkbox reads and writes the saved "sounds" preference through this wrapper.
		checkBox.pb = new FieldPlayerPrefBool { f = SaveVar.Instance.prefSounds };
		checkBox.sprite1 = Sprite(Obj("SoundOn", sound.transform), "checkbox_on");
		checkBox.sprite2 = Sprite(Obj("SoundOff", sound.transform), "checkbox_off");
		Button(Click.EnumButtonType.Settings_ResetTuto, settings.transform, 0, 150);
		Button(Click.EnumButtonType.Settings_ResetCloud, settings.transform, 0, 0);
		Button(Click.EnumButtonType.Settings_PrivacyPolicy, settings.transform, 0, -150);
		Button(Click.EnumButtonType.Settings_RemoveAds, settings.transform, -200, -300);
		Button(Click.EnumButtonType.Settings_RestorePurchase, settings.transform, 200, -300);
		Button(Click.EnumButtonType.Menu_Back, settings.transform, -300, -550);
		// The reset message sits on the same spot as the reset-tutorials button. It has its own
		// Click type, and its grow tween is handed to HomeManager as resetTutoMessage.
		GameObject resetTuto = Obj("ResetTutoMessage", settings.transform, 0, 150);
		Label(resetTuto, "Tutorials reset");
		resetTuto.AddComponent<Click>().type = Click.EnumButtonType.Home_ButtonResetTutoMessage;
		TweenScale resetTutoMessage = Grow(resetTuto, 0.3f);
		ParticleSystem settingsBubble = Particles("KillBubble", settings.transform);

		GameObject quit = Panel("PanelQuit", ui);
		GameObject pipeQuit = Obj("PipeQuit", quit.transform, 0, -700);
		// The quit pipe's rise from −700 to 0 is created disabled.
		Move(pipeQuit, new Vector3(0, -700, 0), Vector3.zero, 0.5f);
		GameObject yes = Button(Click.EnumButtonType.HomeQuit_Yes, quit.transform, -150, 0);
		GameObject no = Button(Click.EnumButtonType.HomeQuit_No, quit.transform, 150, 0);
		GameObject otherGames = Button(Click.EnumButtonType.Home_OtherGames, quit.transform, 0, -250);
		// A label and MoreGamesFromLabel are placed 80 units above the other-games button, as its
		// child.
		GameObject moreGamesFrom = Obj("MoreGamesFrom", otherGames.transform, 0, 80);
		Label(moreGamesFrom);
		moreGamesFrom.AddComponent<MoreGamesFromLabel>();

		GameObject playGames = Panel("PanelPlayGames", ui);
		GameObject connect = Button(Click.EnumButtonType.PlayGames_Connect, playGames.transform, 0, 200);
		UILabel labelConnexion = Label(Obj("LabelConnexion", connect.transform));
		GameObject achievements = Button(Click.EnumButtonType.PlayGames_Achievements, playGames.transform, 0, 0);
		GameObject leaderboards = Button(Click.EnumButtonType.PlayGames_Leaderboards, playGames.transform, 0, -200);
		Button(Click.EnumButtonType.Menu_Back, playGames.transform, -300, -550);

		GameObject shop = Panel("PanelShop", ui);
		// The shop panel is deactivated as soon as it is made. The rate dialog starts inactive
		// too.
		shop.SetActive(false);
		GameObject dialog = Obj("RateDialog", ui, 0, 0, false);

		GameObject managerObject = Obj("HomeManager", null);
		// The rate dialog component is added before HomeManager on the same object.
		RateDialog(managerObject, dialog);
		HomeManager manager = managerObject.AddComponent<HomeManager>();
		manager.panelHome = home;
		manager.panelModes = modes;
		manager.panelSettings = settings;
		manager.panelLevels = levels;
		manager.panelShop = shop;
		manager.panelQuit = quit;
		manager.panelPlayGames = playGames;
		manager.pipeQuit = pipeQuit;
		manager.BTN_Yes = yes;
		manager.BTN_No = no;
		manager.BTN_OtherGames = otherGames;
		manager.refClick = Sound("click");
		manager.refBack = Sound("back");
		manager.refButtons = Sound("buttons");
		manager.refPage = Sound("page");
		// The numbered fields 1–6 take array index 0–5, one pipe, button move and button scale
		// each.
		manager.tp_pipe1 = pipes[0]; manager.tp_button1 = buttonMoves[0]; manager.ts_button1 = buttonScales[0];
		manager.tp_pipe2 = pipes[1]; manager.tp_button2 = buttonMoves[1]; manager.ts_button2 = buttonScales[1];
		manager.tp_pipe3 = pipes[2]; manager.tp_button3 = buttonMoves[2]; manager.ts_button3 = buttonScales[2];
		manager.tp_pipe4 = pipes[3]; manager.tp_button4 = buttonMoves[3]; manager.ts_button4 = buttonScales[3];
		manager.tp_pipe5 = pipes[4]; manager.tp_button5 = buttonMoves[4]; manager.ts_button5 = buttonScales[4];
		manager.tp_pipe6 = pipes[5]; manager.tp_button6 = buttonMoves[5]; manager.ts_button6 = buttonScales[5];
		// All six appear tweens call ButtonsHome when they finish, so it runs once per home
		// button.
		foreach (TweenScale buttonScale in buttonScales)
			OnFinished(buttonScale, manager, "ButtonsHome");
		manager.panelDialog = dialog;
		manager.launches = new PlayerPreference("launches", 0);
		// The connect button is stored in both btnPlayGames and btnConnect.
		manager.btnPlayGames = connect;
		manager.btnConnect = connect;
		manager.btnLeaderboards = leaderboards;
		manager.btnAchievements = achievements;
		manager.resetTutoMessage = resetTutoMessage;
		manager.killBubble = settingsBubble;
		manager.labelConnexion = labelConnexion;

		// The menu music object is created last, with its clip looked up by name.
		GameObject music = Obj("Music", null);
		music.AddComponent<MusicControl>().music = Sound("music_menu");
	}

	// The objects the Menu scene holds that live on in every scene (each keeps itself with DontDestroyOnLoad), and the
	// local notifications.
	static void Managers()
	{
		// Each preference pairs a storage key with the default given as its second argument.
		GameObject saveObject = Obj("SaveVar", null);
		SaveVar save = saveObject.AddComponent<SaveVar>();
		save.prefHighScore = new PlayerPreference("highscore", 0);
		save.prefLevelsStats = new PlayerPreferenceArrayString("levels", "TFFFF");
		save.prefFirstLaunch = new PlayerPreferenceBool("firstLaunch", true);
		save.prefFirstSignIn = new PlayerPreferenceBool("firstSignIn", false);
		save.prefSounds = new PlayerPreferenceBool("sounds", true);
		save.prefTuto = new PlayerPreferenceString("tuto", "TTTT");
		save.prefNumberGame = new PlayerPreference("numberGame", 0);
		save.prefLastChapterN = new PlayerPreference("lastChapterN", 1);
		save.prefLastChapterH = new PlayerPreference("lastChapterH", 1);
		save.neverAsk = new PlayerPreferenceBool("neverAsk", false);
		// Sets the chapter counts per mode and the 4–8 range for min_X_Pipes and max_X_Pipes.
		save.ChaptersPerMode = 5;
		save.AdditionalChaptersPerMode = 1;
		save.min_X_Pipes = 4;
		save.max_X_Pipes = 8;

		// Every one of these objects has no parent. DontDestroyOnLoad only keeps root objects, so
		// these must stay at the top level.
		Obj("PluginScript", null).AddComponent<PluginScript>();
		Obj("SoundEventManager", null).AddComponent<SoundEventManager>();
		Obj("AchievementsManager", null).AddComponent<AchievementsManager>();
		Obj("CloudManager", null).AddComponent<CloudManager>();
		Obj("IOSLocalNotif", null).AddComponent<IOSLocalNotif>();
	}

	static void TitleCreature(Transform parent)
	{
		GameObject go = Obj("TitleCreature", parent, 0, -300);
		go.AddComponent<Animator>();
		Move(go, Vector3.zero, Vector3.zero, 1f);
		Tween<TweenRotation>(go, 1f);
		Grow(go, 0.5f);
		Creature creature = go.AddComponent<Creature>();
		// The title creature uses ID −1. Its move, rotation and 0.5 s grow tweens all start
		// disabled.
		creature.ID = -1;
		creature.body = Sprite(Obj("Body", go.transform), "SPR_beast_skin_basic");
		creature.explodeCurve = AnimationCurve.Linear(0, 0, 1, 1);
	}

	// Two grids of 20 level buttons (the second slides in when the chapter changes), the arrows, the lock message
	// and the cheat buttons.
	static void LevelsPanel(GameObject levels)
	{
		LevelsMenu menu = levels.AddComponent<LevelsMenu>();
		// The levels menu starts with difficulty "N".
		menu.difficulty = "N";
		menu.label_mode = Label(Obj("LabelMode", levels.transform, 0, 560));
		menu.label_chap = Label(Obj("LabelChapter", levels.transform, 0, 480));
		menu.ts_chapter = new TranslatedString("chapter");
		menu.ts_modeMedium = new TranslatedString("mode_normal");
		menu.ts_modeHard = new TranslatedString("mode_time_attack");
		GameObject left = Obj("L_arrow", levels.transform, -300, 480);
		menu.leftArrow = Sprite(left, "ICN_arrow_left");
		left.AddComponent<Click>().type = Click.EnumButtonType.SelectLevel_left;
		GameObject right = Obj("R_arrow", levels.transform, 300, 480);
		menu.rightArrow = Sprite(right, "ICN_arrow_right");
		right.AddComponent<Click>().type = Click.EnumButtonType.SelectLevel_right;

		for (int g = 0; g < 2; g++)
		{
			// Grid 1 sits at x 0 and grid 2 at x 720. Both grids and both backgrounds get a 0.4 s
			// move tween whose endpoints are left at zero.
			GameObject background = Obj("Background" + (g + 1), levels.transform, g * 720, 0);
			GameObject grid = Obj("Grid" + (g + 1), levels.transform, g * 720, 0);
			TweenPosition backgroundMove = Move(background, Vector3.zero, Vector3.zero, 0.4f);
			TweenPosition gridMove = Move(grid, Vector3.zero, Vector3.zero, 0.4f);
			if (g == 0) { menu.background1 = backgroundMove; menu.grid1 = gridMove; }
			else { menu.background2 = backgroundMove; menu.grid2 = gridMove; }
			for (int i = 0; i < 20; i++)
			{
				// Level i goes in column i % 4 and row i / 4, which makes 4 columns by 5 rows. For
				// example, i = 5 lands at (−80, 150).
				GameObject go = Obj("Level", grid.transform, -240 + (i % 4) * 160, 300 - (i / 4) * 150);
				Button_LevelChoice choice = go.AddComponent<Button_LevelChoice>();
				choice.sprite = Sprite(go, "SPR_ui_level_icon_00");
				choice.checkers = new UISprite[5];
				for (int c = 0; c < 5; c++)
					choice.checkers[c] = Sprite(Obj("Checker" + c, go.transform, -40 + c * 20, -50), "SPR_ui_level_check_" + c);
				choice.label_level = Label(Obj("Number", go.transform));
				choice.lockSprite = Sprite(Obj("Lock", go.transform), "SPR_ui_lock");
				Grow(go, 0.3f);
				go.AddComponent<Click>().type = Click.EnumButtonType.loadLevel;
				// li_levels collects grid 1's twenty buttons first (entries 0–19), then grid 2's
				// (entries 20–39).
				menu.li_levels.Add(choice);
			}
		}

		GameObject lockMessage = Obj("LockMessage", levels.transform, 0, -450);
		Label(lockMessage, "Level locked");
		lockMessage.AddComponent<Click>().type = Click.EnumButtonType.Home_ButtonLock;
		menu.lockMessage = Grow(lockMessage, 0.3f);
		menu.killBubble = Particles("KillBubble", levels.transform);

		// One button is made per enum value, placed at x −300 + i × 85. Only the CheatMode button
		// also gets a checker sprite.
		CheatButtons.EnumButtonType[] cheats = (CheatButtons.EnumButtonType[])System.Enum.GetValues(typeof(CheatButtons.EnumButtonType));
		for (int i = 0; i < cheats.Length; i++)
		{
			GameObject go = Obj(cheats[i].ToString(), levels.transform, -300 + i * 85, -600);
			Sprite(go, "BTN_cheat");
			CheatButtons cheat = go.AddComponent<CheatButtons>();
			cheat.type = cheats[i];
			if (cheats[i] == CheatButtons.EnumButtonType.CheatMode)
				cheat.checker = Sprite(Obj("Checker", go.transform), "checkbox_on");
		}
		Button(Click.EnumButtonType.Menu_Back, levels.transform, -300, -550);
	}
}
