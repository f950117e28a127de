// The "InGame" scene (and "Loading"): the board, its gauges and 40 pipes in stock, the creatures and character,
// the in-game UI, the pause / good job / game over panel, the tutorial and rewarded-video popups, and last the
// GameManager object whose LevelGenerator builds the level in its Awake.
using System.Collections.Generic;
using EnergyBarToolkit;
using UnityEngine;
using static Build;

/// <summary>
/// Builds scenes by hand. LoadLoading sets up the Loading scene. Load creates the whole InGame
/// hierarchy under one scaled root, then gives the references it collected to GameManager,
/// LevelGenerator, UIManager and PausePanel. Load keeps the built objects in locals until the
/// managers that need them exist.
/// </summary>
static class GameScene
{
	/// <summary>
	/// Sets the size of two pools: the stock pipes handed to LevelGenerator and the falling-pipe
	/// copies handed to GameManager, so both lists hold 40 entries.
	/// </summary>
	public const int StockPipes = 40;

	public static void LoadLoading()
	{
		Obj("Loading", null).AddComponent<Loading>();
	}

	public static void Load()
	{
		// Every object below is a descendant of this root. With RootScale = 2/1280, LimitUp at
		// local y 400 ends up at world y 400 × 2 / 1280 = 0.625.
		GameObject root = Obj("UI Root", null);
		root.transform.localScale = Vector3.one * RootScale;

		GameObject gameCamera = Obj("GameCamera", root.transform);
		// This camera is not tagged MainCamera, so Camera.main resolves to the UI camera created
		// further down. GameManager reaches this one only through camera_game.
		Camera camera = Camera(gameCamera, false);
		// The board, gauges, creatures and effects are all parented under the game camera's
		// transform, so they share its position and the root scale.
		Transform world = gameCamera.transform;

		GameObject level = Obj("Level", world);
		GameObject stock = Obj("Stock", world);
		// The smoke object has no parent. One instance is shared as particleSmoke by all 40 stock
		// pipes rather than one per pipe.
		GameObject smoke = Obj("PipeSmoke", null);
		smoke.AddComponent<ParticleSystem>().duration = 1f;
		smoke.AddComponent<DestroyParticle>();
		EngineLoop.AsPrefab(smoke);
		List<GameObject> pipes = new List<GameObject>();
		// Each pipe built here gets the same smoke reference. Their order in the list is the order
		// LevelGenerator receives in l_stock.
		for (int i = 0; i < StockPipes; i++)
			pipes.Add(Pipe(stock.transform, smoke));

		// The gauges sit at x −300 and +300, the same x as LimitLeft and LimitRight. The bool
		// marks only the right-hand gauge.
		GaugesManager left = Gauge("LeftGauge", world, -300, false);
		GaugesManager right = Gauge("RightGauge", world, 300, true);
		// These four limits are empty objects. GameManager gets only their transforms, at ±300
		// horizontally and ±400 vertically from the camera's centre.
		Transform limitLeft = Obj("LimitLeft", world, -300, 0).transform;
		Transform limitRight = Obj("LimitRight", world, 300, 0).transform;
		Transform limitDown = Obj("LimitDown", world, 0, -400).transform;
		Transform limitUp = Obj("LimitUp", world, 0, 400).transform;

		GameObject bubbleLeft = Obj("BubbleLeft", world);
		// Each of the two bubbles is wrapped in its own holder. Its PingPong position tween is
		// created already enabled, and Bubbles is told it drives a UI sprite.
		for (int i = 0; i < 2; i++)
		{
			GameObject bubble = Obj("Bubble" + i, Obj("BubbleHolder" + i, bubbleLeft.transform).transform);
			Sprite(bubble, "SPR_bubble");
			Move(bubble, Vector3.zero, Vector3.zero, 1f, true).style = UITweener.Style.PingPong;
			bubble.AddComponent<Bubbles>().isUISprite = true;
		}

		// The character stands 520 units below the board centre. Its clips are looked up by name:
		// four loss sounds, four win sounds and one explosion.
		GameObject character = Obj("Character", world, 0, -520);
		character.AddComponent<SkeletonAnimation>();
		CharAnim charAnim = character.AddComponent<CharAnim>();
		charAnim.refLoose1 = Sound("loose_1"); charAnim.refLoose2 = Sound("loose_2");
		charAnim.refLoose3 = Sound("loose_3"); charAnim.refLoose4 = Sound("loose_4");
		charAnim.refWin1 = Sound("win_1"); charAnim.refWin2 = Sound("win_2");
		charAnim.refWin3 = Sound("win_3"); charAnim.refWin4 = Sound("win_4");
		charAnim.refExplode = Sound("explode");

		GameObject tutoRotate = Obj("TutoRotate", world);
		Sprite(tutoRotate, "SPR_tuto_hand");
		// The explosion and its smoke start inactive. Only the explosion gets SetRenderQueue. Both
		// are handed to GameManager as particle_explosion and particle_smoke.
		ParticleSystem explosion = Particles("ParticleExplosion", world, false);
		explosion.gameObject.AddComponent<SetRenderQueue>();
		ParticleSystem explosionSmoke = Particles("ParticleSmoke", world, false);
		GameObject panelBonus = Obj("PanelBonus", world);

		// The holder and every copy start inactive. Each copy has a Rigidbody, and its
		// RemoveFallingPipe.water points at a "pipe_fluid" sprite on a child named Water.
		GameObject fallingHolder = Obj("FallingPipes", world, 0, 0, false);
		List<GameObject> fallingPipes = new List<GameObject>();
		for (int i = 0; i < StockPipes; i++)
		{
			GameObject falling = Obj("FallingPipe", fallingHolder.transform, 0, 0, false);
			Sprite(falling, "pipe");
			falling.AddComponent<Rigidbody>();
			falling.AddComponent<RemoveFallingPipe>().water = Sprite(Obj("Water", falling.transform), "pipe_fluid");
			fallingPipes.Add(falling);
		}

		GameObject modeles = Obj("Modeles", world, 0, 0, false);
		// Eleven fill templates sit under an inactive holder. Index i is tied to atlas GUID
		// "fluid_" + i, so modele[0] uses "fluid_0" and modele[10] uses "fluid_10".
		FilledRenderer3D[] modele = new FilledRenderer3D[11];
		for (int i = 0; i < modele.Length; i++)
		{
			modele[i] = Obj("Modele" + i, modeles.transform).AddComponent<FilledRenderer3D>();
			modele[i].atlasTextureBarGUID = "fluid_" + i;
		}

		Creature[] creatures = new Creature[3];
		// This array is only allocated here. It is filled in the UI section below, after the UI
		// camera exists to parent the icons.
		GameObject[] creatureIcons = new GameObject[3];
		for (int i = 0; i < 3; i++)
			creatures[i] = GameCreature(i, world);

		// In-game UI.
		GameObject uiCamera = Obj("UICamera", root.transform);
		// Passing true tags this camera MainCamera, which makes it the scene's Camera.main.
		Camera(uiCamera, true);
		UIManager uiManager = uiCamera.AddComponent<UIManager>();
		Transform ui = uiCamera.transform;
		// The three star sprites are spaced 100 apart at x −100, 0 and 100. Each gets an eyes
		// sprite as a child.
		uiManager.UIstars_1 = Sprite(Obj("Star1", ui, -100, 560), "SPR_ui_beast_alive");
		uiManager.UIstars_2 = Sprite(Obj("Star2", ui, 0, 560), "SPR_ui_beast_alive");
		uiManager.UIstars_3 = Sprite(Obj("Star3", ui, 100, 560), "SPR_ui_beast_alive");
		uiManager.eyes1 = Sprite(Obj("Eyes1", uiManager.UIstars_1.transform), "yeux_ouverts");
		uiManager.eyes2 = Sprite(Obj("Eyes2", uiManager.UIstars_2.transform), "yeux_ouverts");
		uiManager.eyes3 = Sprite(Obj("Eyes3", uiManager.UIstars_3.transform), "yeux_ouverts");
		uiManager.barSeparator1 = Obj("BarSeparator1", ui, -50, 600);
		uiManager.barSeparator2 = Obj("BarSeparator2", ui, 50, 600);
		GameObject score = Obj("Score", ui, 0, 520);
		UILabel scoreLabel = Label(score);
		// The score bump goes from scale 1 to 1.3 over 0.3 s. Tween leaves it disabled until
		// something enables it.
		TweenScale scoreTween = Tween<TweenScale>(score, 0.3f);
		scoreTween.from = Vector3.one;
		scoreTween.to = new Vector3(1.3f, 1.3f, 1.3f);
		uiManager.score = score;
		GameObject timerHolder = Obj("TimerHolder", ui, 0, 600);
		GameObject timerGauge = Obj("TimerGauge", Obj("TimerBar", timerHolder.transform).transform);
		Sprite(timerGauge, "SPR_timer_bar");
		uiManager.timerHolder = timerHolder.transform;
		uiManager.t_timerGauge = timerGauge.transform;
		GameObject pauseButton = Button(Click.EnumButtonType.IG_Pause, ui, 300, 600);
		pauseButton.GetComponent<TweenScale>().enabled = false;
		uiManager.button_pause = pauseButton.transform;
		uiManager.button_hammer = Obj("Hammer", ui, -300, 600).transform;
		for (int i = 0; i < 3; i++)
			creatureIcons[i] = Obj("CreatureIcon" + i, ui, -100 + i * 100, 560);
		uiManager.creature = creatureIcons;
		GameObject bonusType = Obj("BonusType", ui, 0, 300);
		UILabel bonusLabel = Label(bonusType);
		// The bonus label grows and fades in over 0.4 s. Its finish callback can only be
		// registered after GameManager exists, further down.
		TweenScale bonusScale = Grow(bonusType, 0.4f);
		Fade(bonusType, 0f, 1f, 0.4f);

		// PauseUI also creates the inactive rate-dialog object and returns it through panelDialog.
		// That object is then handed to both the rate dialog script and GameManager.
		PausePanel pausePanel = PauseUI(root.transform, out GameObject panelDialog);

		// The GameManager object, last: its LevelGenerator builds the level in Awake.
		GameObject managerObject = Obj("GameManager", null);
		GameManager manager = managerObject.AddComponent<GameManager>();
		// The rate dialog component goes on the GameManager object itself, next to GameManager and
		// LevelGenerator.
		RateDialog(managerObject, panelDialog);
		manager.t_PipesHolder = level.transform;
		manager.s_leftGauge = left;
		manager.s_rightGauge = right;
		manager.t_LimitLeft = limitLeft;
		manager.t_LimitRight = limitRight;
		manager.t_LimitDown = limitDown;
		manager.t_LimitUp = limitUp;
		manager.f_WaterSpeed = 4f;
		// The starting water colour equals the first of the three random colours.
		manager.c_startWaterColor = new Color(0.2f, 0.6f, 1f);
		manager.randomWaterColor = new[] { new Color(0.2f, 0.6f, 1f), new Color(0.3f, 0.9f, 0.4f), new Color(1f, 0.5f, 0.2f) };
		manager.modele = modele;
		manager.TutoRotate = tutoRotate;
		manager.camera_game = camera;
		manager.s_creatures = creatures;
		manager.arcade_maxBlockedPipes = 3;
		manager.arcade_maxBonus = 2;
		// The chained assignment sets both coefMultiplocator_score and currentCoefMultiplicator to
		// 1.
		manager.coefMultiplocator_score = manager.currentCoefMultiplicator = 1;
		manager.bonus = new[] { "SPR_bonus_x2_60", "SPR_bonus_timer_60", "SPR_bonus_hammer_60" };
		manager.label_Score = scoreLabel;
		manager.bonusType = bonusLabel;
		// When the bonus label's grow tween finishes, it calls ResetBonus_label on the manager.
		OnFinished(bonusScale, manager, "ResetBonus_label");
		manager.ts_score = new TranslatedString("score");
		manager.ts_hammer = new TranslatedString("hammer");
		manager.ts_time = new TranslatedString("time");
		manager.characterSpine = charAnim;
		manager.panelBonus = panelBonus.transform;
		manager.l_stockPipesCopies = fallingPipes;
		manager.t_stockPipeCopies = fallingHolder.transform;
		manager.particle_explosion = explosion;
		manager.particle_smoke = explosionSmoke;
		manager.bubbleLeft = bubbleLeft.transform;
		manager.go_buttonPause = pauseButton;
		manager.s_UIManager = uiManager;
		manager.s_pausePanel = pausePanel;
		// Each Audio call makes a separate root object. The water source does not loop, while the
		// ambiance source loops.
		manager.AS_water = Audio("Water", false);
		manager.AS_ambiance = Audio("Ambiance", true);
		manager.panelDialog = panelDialog;
		// Every public field of type RefAudioClip on GameManager is filled by reflection with a
		// clip named exactly like the field, so a field named refX gets Sound("refX"). Renaming
		// such a field changes the clip it asks for.
		foreach (System.Reflection.FieldInfo field in typeof(GameManager).GetFields())
			if (field.FieldType == typeof(RefAudioClip))
				field.SetValue(manager, Sound(field.Name));

		// LevelGenerator is added last and receives the 40 stock pipes, the Level holder and the
		// Stock holder.
		LevelGenerator generator = managerObject.AddComponent<LevelGenerator>();
		generator.l_stock = pipes;
		generator.t_level = level.transform;
		generator.t_stock = stock.transform;
	}

	static AudioSource Audio(string name, bool loop)
	{
		AudioSource source = Obj(name, null).AddComponent<AudioSource>();
		// The clip name is the object name in lower case, so "Ambiance" asks for "ambiance".
		source.clip = new AudioClip(name.ToLowerInvariant());
		source.loop = loop;
		return source;
	}

	// A stock pipe: PipeScript on "[EBT]pipe"; its child "pipe" turns (TweenRotation, which ends in EndRotate),
	// drops in (TP_pipe) and fills with water (FilledRenderer3D, EnergyBar); the bonus icon beside it.
	static GameObject Pipe(Transform stock, GameObject smoke)
	{
		// The pipe root starts inactive under Stock. It has a BoxCollider and is on layer 8.
		GameObject go = Obj("[EBT]pipe", stock, 0, 0, false);
		go.AddComponent<BoxCollider>();
		go.layer = 8;
		PipeScript pipe = go.AddComponent<PipeScript>();
		// Appends four entries to each of the five parallel lists (null neighbour, null child, not
		// linked, node position 0). Index 0..3 is filled in all five together.
		for (int i = 0; i < 4; i++)
		{
			pipe.go_voisins.Add(null);
			pipe.go_child.Add(null);
			pipe.b_isLinked.Add(false);
			pipe.i_initPipeNodePos.Add(0);
			pipe.i_currentPipeNodePos.Add(0);
		}
		GameObject child = Obj("pipe", go.transform);
		// The child's 0.2 s rotation tween calls EndRotate on the PipeScript when it finishes. The
		// sprite, drop tween and fill components all sit on this same child.
		TweenRotation rotation = Tween<TweenRotation>(child, 0.2f);
		OnFinished(rotation, pipe, "EndRotate");
		child.AddComponent<FilledRenderer3D>();
		child.AddComponent<EnergyBar>();
		pipe.SPR_pipe = Sprite(child, "pipe");
		pipe.TP_pipe = Tween<TweenPosition>(child, 0.3f);
		// The bonus icon starts inactive with an empty sprite name. bonusID −1 is set alongside
		// it.
		GameObject bonus = Obj("bonus", go.transform, 0, 0, false);
		Sprite(bonus, "");
		pipe.TP_bonus = Tween<TweenPosition>(bonus, 0.3f);
		pipe.bonusID = -1;
		pipe.b_isEBT = true;
		pipe.particleSmoke = smoke;
		return go;
	}

	static GaugesManager Gauge(string name, Transform parent, float x, bool isRight)
	{
		GameObject go = Obj(name, parent, x, 0);
		GaugesManager gauge = go.AddComponent<GaugesManager>();
		gauge.b_isRightGauge = isRight;
		gauge.t_topGauge = GaugePart("Top", go.transform, "gauge_top").transform;
		gauge.t_botGauge = GaugePart("Bottom", go.transform, "gauge_bottom").transform;
		// The select and valve parts are built with no parent and passed to EngineLoop.AsPrefab.
		// Only the valve then gets a BoxCollider.
		gauge.pref_select = EngineLoop.AsPrefab(GaugePart("GaugeSelect", null, "gauge_select"));
		gauge.pref_valve = EngineLoop.AsPrefab(GaugePart("GaugeValve", null, "gauge_valve"));
		gauge.pref_valve.AddComponent<BoxCollider>();
		// t_stock is the gauge's own transform.
		gauge.t_stock = go.transform;
		return gauge;
	}

	static GameObject GaugePart(string name, Transform parent, string sprite)
	{
		GameObject go = Obj(name, parent);
		go.AddComponent<FilledRenderer3D>();
		go.AddComponent<EnergyBar>();
		Sprite(go, sprite);
		return go;
	}

	// A creature trapped in a fat pipe (ID 0..2) and the one that jumps to the UI once saved (ID -2).
	static Creature GameCreature(int id, Transform world)
	{
		GameObject go = Obj("Creature" + id, world);
		go.AddComponent<Animator>();
		Move(go, Vector3.zero, Vector3.zero, 1f);
		// All four creature tweens start disabled: a move, a rotation to 360° on z, a scale whose
		// from/to are left unset, and a fade from 1 to 0 over 0.5 s.
		Tween<TweenRotation>(go, 1f).to = new Vector3(0, 0, 360);
		TweenScale shrink = Tween<TweenScale>(go, 1f);
		Fade(go, 1f, 0f, 0.5f);
		Creature creature = go.AddComponent<Creature>();
		creature.ID = id;
		creature.body = Sprite(Obj("Body", go.transform), "SPR_beast_skin_basic");
		creature.explodeCurve = AnimationCurve.Linear(0, 0, 1, 1);
		creature.explodeDuration = 0.5f;
		creature.voice1 = Sound("voice_1"); creature.voice2 = Sound("voice_2");
		creature.voice3 = Sound("voice_3"); creature.voice4 = Sound("voice_4");
		creature.defaite = Sound("defaite");

		// The saved copy is placed at the matching star icon: id 0 at x −100, id 1 at x 0, id 2 at
		// x 100, height 560.
		GameObject saved = Obj("SavedCreature" + id, world, -100 + id * 100, 560);
		Creature savedCreature = saved.AddComponent<Creature>();
		savedCreature.ID = -2;
		// The trapped creature's save field points at the sprite on the saved object itself, while
		// the saved creature's body is on its Body child under the holder.
		creature.save = Sprite(saved, "SPR_beast_skin_basic");
		// The jump runs from (0, 400) to that icon position in 0.6 s, then calls StopJump on the
		// saved copy.
		TweenPosition jump = Move(saved, new Vector3(0, 400, 0), new Vector3(-100 + id * 100, 560, 0), 0.6f);
		OnFinished(jump, savedCreature, "StopJump");
		GameObject holder = Obj("CreatureHolder", saved.transform);
		holder.AddComponent<Animator>();
		// The holder bobs 20 units up and down with a 0.3 s PingPong.
		Move(holder, Vector3.zero, new Vector3(0, 20, 0), 0.3f).style = UITweener.Style.PingPong;
		Tween<TweenRotation>(holder, 0.3f);
		savedCreature.creatureHolder = holder;
		savedCreature.body = Sprite(Obj("Body", holder.transform), "SPR_beast_skin_basic");
		// The saved copy's modele refers to the trapped creature's body sprite.
		savedCreature.modele = creature.body;
		// This links the two objects: when the trapped creature's shrink tween finishes, the saved
		// copy's ActiveMove_CreatureSaved runs.
		OnFinished(shrink, savedCreature, "ActiveMove_CreatureSaved");
		return creature;
	}

	// The pause / good job / game over panel with its buttons, the loading cover, the tutorial and the
	// rewarded-video popups.
	static PausePanel PauseUI(Transform root, out GameObject panelDialog)
	{
		GameObject pauseCamera = Obj("PauseCamera", root);
		Camera(pauseCamera, false);
		PausePanel pause = pauseCamera.AddComponent<PausePanel>();
		Transform ui = pauseCamera.transform;

		GameObject loading = Obj("BGLoading", ui);
		// The loading cover starts fully opaque. Its fade from 1 to 0 over 0.5 s is created
		// enabled, so it begins right away.
		loading.AddComponent<UIPanel>().alpha = 1f;
		pause.BGloading = Fade(loading, 1f, 0f, 0.5f, true);

		GameObject panelPause = Obj("PanelPause", ui);
		pause.panelPause = panelPause;
		Transform panel = panelPause.transform;
		GameObject background = Obj("Background", panel);
		// The dim background starts at alpha 0 and fades to 0.8. When that fade finishes,
		// PausePanel.DisablePausePanel is called.
		background.AddComponent<UITexture>().alpha = 0f;
		pause.background = Fade(background, 0f, 0.8f, 0.3f);
		OnFinished(pause.background, pause, "DisablePausePanel");
		pause.tp_panel = Obj("Panel", panel).transform;
		GameObject splash = Obj("Splash", panel, 0, 300);
		pause.splash = Grow(splash, 0.3f);
		// The Good Job group and the Pause group are both children of the splash, so the splash's
		// grow tween scales whichever one is showing.
		pause.go_GoodJob = Obj("GoodJob", splash.transform);
		pause.UIL_endMessage = Label(Obj("EndMessage", pause.go_GoodJob.transform));
		pause.go_Pause = Obj("Pause", splash.transform);
		pause.sprite_pause = Sprite(Obj("PauseSprite", pause.go_Pause.transform), "SPR_pause");
		pause.LBL_pause = Label(Obj("LabelPause", pause.go_Pause.transform));

		pause.pipe_creatures = Obj("PipeCreatures", panel, 0, -400);
		// The creature bar rises from −400 to 70.5 in 0.4 s.
		pause.pipeCreatures = Move(pause.pipe_creatures, new Vector3(0, -400, 0), new Vector3(0, 70.5f, 0), 0.4f);
		GameObject[] creatureIcons = new GameObject[4];
		for (int i = 0; i < 4; i++)
		{
			// Icon i is placed at x −150 + i × 100, which gives −150, −50, 50 and 150, with
			// sprites "SPR_ui_beast_0" to "SPR_ui_beast_3".
			creatureIcons[i] = Obj("Creature_" + i, pause.pipe_creatures.transform, -150 + i * 100, 0);
			Sprite(creatureIcons[i], "SPR_ui_beast_" + i);
			Grow(creatureIcons[i], 0.4f);
			Fade(creatureIcons[i], 0f, 1f, 0.4f);
		}
		pause.creature_0 = creatureIcons[0]; pause.creature_1 = creatureIcons[1]; pause.creature_2 = creatureIcons[2]; pause.creature_3 = creatureIcons[3];
		pause.pipe_score = Obj("PipeScore", panel, 0, -400);
		pause.pipeScore = Move(pause.pipe_score, new Vector3(0, -400, 0), Vector3.zero, 0.4f);
		pause.UIL_score = Label(Obj("EndScore", pause.pipe_score.transform, 0, 40));
		pause.UIL_highScore = Label(Obj("EndHighScore", pause.pipe_score.transform, 0, -40));
		GameObject pipePause = Obj("PipePause", panel, 0, 700);
		// The score bar rises from −400 to 0, while the pause bar drops from 700 to 0, both over
		// 0.4 s.
		pause.pipePause = Move(pipePause, new Vector3(0, 700, 0), Vector3.zero, 0.4f);
		pause.lbl_level = Label(Obj("LabelLevel", pipePause.transform));
		pause.lbl_highScore = Label(Obj("LabelHighScore", pipePause.transform));

		GameObject home = Button(Click.EnumButtonType.IGPause_Home, panel, -200, -300);
		GameObject replay = Button(Click.EnumButtonType.IGPause_Replay, panel, 0, -300);
		GameObject next = Button(Click.EnumButtonType.IGPause_NextLevel, panel, 200, -300);
		pause.button_home = home.transform;
		pause.button_replay = replay.transform;
		pause.button_next = next.transform;
		// BTNhome, BTNreplay and BTNnext are the appear (grow) tweens that Button added to each
		// button.
		pause.BTNhome = home.GetComponent<TweenScale>();
		pause.BTNreplay = replay.GetComponent<TweenScale>();
		pause.BTNnext = next.GetComponent<TweenScale>();
		pause.BTN_spriteNext = Sprite(Obj("NextIcon", next.transform), "ICN_next");
		pause.BTN_settings = Button(Click.EnumButtonType.IGPause_Settings, panel, 300, 600);
		pause.BTN_back = Button(Click.EnumButtonType.IGPause_Back, panel, -300, 600);
		GameObject sound = Button(Click.EnumButtonType.Settings_Sound, panel, 0, -500);
		// For the sound button, checkBoxSound takes its appear tween, not a toggle.
		pause.checkBoxSound = sound.GetComponent<TweenScale>();
		pause.icon_sound = Sprite(Obj("SoundIcon", sound.transform), "ICN_sound");
		pause.soundLabel = Grow(Obj("SoundLabel", panel, 0, -560), 0.3f);
		// The settings panel starts inactive.
		pause.panelSettings = Obj("PanelSettings", panel, 0, 0, false);
		pause.ts_goodJob = new TranslatedString("good_job");
		pause.ts_gameOver = new TranslatedString("game_over");
		pause.ts_timeUp = new TranslatedString("times_up");
		pause.ts_pause = new TranslatedString("pause");
		pause.ts_settings = new TranslatedString("settings");
		pause.ts_chapter = new TranslatedString("chapter");
		pause.ts_highScore = new TranslatedString("high_score");
		// Fills PausePanel's public RefAudioClip fields the same way as GameManager's, each with a
		// clip named after its field.
		foreach (System.Reflection.FieldInfo field in typeof(PausePanel).GetFields())
			if (field.FieldType == typeof(RefAudioClip))
				field.SetValue(pause, Sound(field.Name));

		// The tutorial popup slides in while the game is paused (Time.timeScale 0).
		GameObject tuto = Popup("PanelTuto", ui, pause, "ShowTuto", out pause.modeleNinepatchTuto);
		pause.panelTuto = tuto;
		TutoPanel tutoPanel = tuto.AddComponent<TutoPanel>();
		tutoPanel.s_pausePanel = pause;
		tutoPanel.lbl_tutoTitle = Label(Obj("TutoTitle", tuto.transform, 0, 200));
		tutoPanel.lbl_tutoTexte = Label(Obj("TutoText", tuto.transform, 0, 0));
		tutoPanel.spr_tuto = Sprite(Obj("TutoSprite", tuto.transform, 0, 100), "");
		// The tutorial's title, text and picture each get their own 0 → 1 fade over 0.3 s.
		foreach (GameObject faded in new[] { tutoPanel.lbl_tutoTitle.gameObject, tutoPanel.lbl_tutoTexte.gameObject, tutoPanel.spr_tuto.gameObject })
			Fade(faded, 0f, 1f, 0.3f);
		GameObject ok = Button(Click.EnumButtonType.Tuto_btnOK, tuto.transform, 0, -200);
		tutoPanel.btn_OK = ok.GetComponent<TweenScale>();
		// The arrow starts inactive. ArrowPosition sits 600 units above centre.
		tutoPanel.tutoArrow = Obj("TutoArrow", ui, 0, 0, false).transform;
		tutoPanel.arrowPosition = Obj("ArrowPosition", ui, 0, 600).transform;
		tutoPanel.str_CH_Creatures = new TranslatedString("tuto_creatures");
		tutoPanel.str_CH_CreaturesTitle = new TranslatedString("tuto_creatures_title");
		tutoPanel.str_CH_Timer = new TranslatedString("tuto_timer");
		tutoPanel.str_CH_TimerTitle = new TranslatedString("tuto_timer_title");
		tutoPanel.str_AR_x2 = new TranslatedString("tuto_x2");
		tutoPanel.str_AR_x2Title = new TranslatedString("tuto_x2_title");
		tutoPanel.str_AR_Timer = new TranslatedString("tuto_arcade_timer");
		tutoPanel.str_AR_TimerTitle = new TranslatedString("tuto_arcade_timer_title");
		tutoPanel.str_AR_BlockedPipe = new TranslatedString("tuto_blocked_pipe");
		tutoPanel.str_AR_BlockedPipeTitle = new TranslatedString("tuto_blocked_pipe_title");
		tutoPanel.str_AR_Hammer = new TranslatedString("tuto_hammer");
		tutoPanel.str_AR_HammerTitle = new TranslatedString("tuto_hammer_title");

		// The rewarded-video offer: BTN_Yes / BTN_No under Buttons, two levels below the popup.
		GameObject ads = Popup("PanelUnityAds", ui, pause, "ShowUnityAds", out pause.modeleNinepatchUnityAds);
		pause.panelUnityAds = ads;
		PopupUnityAds popup = ads.AddComponent<PopupUnityAds>();
		popup.s_pausePanel = pause;
		// Fade returns the tween, so .gameObject is the AdsText object, and the label is added to
		// that object.
		Fade(Obj("AdsText", ads.transform, 0, 100), 0f, 1f, 0.3f).gameObject.AddComponent<UILabel>().text = "Watch a video for a second chance?";
		GameObject buttons = Obj("Buttons", ads.transform, 0, -150);
		// AdsButton returns the button's TweenScale, which becomes btn_Yes or btn_No. The two
		// buttons are at x −120 and +120.
		popup.btn_Yes = AdsButton("BTN_Yes", buttons.transform, -120);
		popup.btn_No = AdsButton("BTN_No", buttons.transform, 120);

		// This assigns the out parameter that Load passes on to RateDialog and GameManager. The
		// dialog starts inactive.
		panelDialog = Obj("RateDialog", ui, 0, 0, false);
		return pause;
	}

	// A popup that slides up from below the screen, then opens its nine-patch frame; PausePanel shows its content
	// once the slide ends.
	static GameObject Popup(string name, Transform parent, PausePanel pause, string onArrival, out Transform ninepatch)
	{
		// The popup starts 1500 units below centre, slides up to 0 in 0.4 s, then calls the
		// PausePanel method named by onArrival.
		GameObject go = Obj(name, parent, 0, -1500);
		OnFinished(Move(go, new Vector3(0, -1500, 0), Vector3.zero, 0.4f), pause, onArrival);
		// The frame's name comes from the popup's name, so "PanelTuto" gives "NinepatchTuto" and
		// "PanelUnityAds" gives "NinepatchUnityAds".
		GameObject frame = Obj(name.Replace("Panel", "Ninepatch"), go.transform);
		TweenScale open = Tween<TweenScale>(frame, 0.3f);
		// The frame opens vertically from 11% height to full over 0.3 s. Tween leaves this
		// disabled.
		open.from = new Vector3(1f, 0.11f, 1f);
		open.to = Vector3.one;
		ninepatch = frame.transform;
		return go;
	}

	static TweenScale AdsButton(string name, Transform parent, float x)
	{
		GameObject go = Obj(name, parent, x, 0);
		Sprite(go, "BTN_" + name);
		TweenScale tween = Tween<TweenScale>(go, 0.3f);
		// ButtonScaleUnityAds gets its own parameters: an appear from 0 to 1 in 0.3 s and a press
		// from 1 to 0.9 in 0.2 s, both on linear curves.
		ButtonScaleUnityAds button = go.AddComponent<ButtonScaleUnityAds>();
		button.initFrom = Vector3.zero;
		button.initTo = Vector3.one;
		button.initCurve = AnimationCurve.Linear(0, 0, 1, 1);
		button.initDuration = 0.3f;
		button.clickFrom = Vector3.one;
		button.clickTo = new Vector3(0.9f, 0.9f, 0.9f);
		button.clickCurve = AnimationCurve.Linear(0, 0, 1, 1);
		button.clickDuration = 0.2f;
		return tween;
	}
}
