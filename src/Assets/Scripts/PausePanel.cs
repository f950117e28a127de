/*
 * Drives an in-game overlay that serves as pause menu, level-won screen and game-over or time-up
 * screen, plus two slide-in popups (a tutorial panel and an ads panel). Awake puts every tween
 * back at its start, and Start places the buttons at screen-relative heights and records their
 * local positions. A caller picks a layout with Pause, GoodJob or GameOver, each of which sets
 * b_showPanel, and PanelMove then plays the tweens forward to show or in reverse to hide. Hiding
 * ends in DisablePausePanel, attached as the background tween's finish callback. Along the way the
 * class reads and writes SaveVar progress, switches ad banners through PluginScript, raises
 * achievements and schedules delayed cloud saves.
 */
using UnityEngine;
using System.Collections;

public class PausePanel : MonoBehaviour {

    /// <summary>
    /// Found-creature markers. Their active state also serves as the "already found" flag that
    /// Check_Creatures tests.
    /// </summary>
    public GameObject creature_0,creature_1,creature_2,creature_3;
    public GameObject pipe_creatures;
    public GameObject pipe_score;

    /// <summary>
    /// Selects the case in Check_Creatures: 0 to 3 pick a marker, and any other value only reaches
    /// the crown check. Reset sets it back to 0.
    /// </summary>
    public int i_creaturesNumber;
    public int i_startsNumber;

    public GameObject go_GoodJob;
    public GameObject go_Pause;

    public Transform button_home;
    public Transform button_replay;
    public Transform button_next;

    /// <summary>
    /// Chooses the direction in PanelMove, true to show and false to hide. Within this class it is
    /// only ever set to true.
    /// </summary>
    public bool b_showPanel;
    public Transform tp_panel;

    public UILabel UIL_endMessage;
    public UILabel UIL_score;
    public UILabel UIL_highScore;

    public TranslatedString ts_goodJob, ts_gameOver, ts_timeUp;

    /// <summary>
    /// Local positions captured at the end of Start, after the screen-based placement. Reset
    /// restores them, which undoes GoodJob's +178 raise and GameOver's repositioning.
    /// </summary>
    private Vector3 initHomePos;
    private Vector3 initReplayPos;
    private Vector3 initNextPos;

    [Header("Tweens")]      
    public TweenAlpha background;
    public TweenAlpha BGloading;       
	public TweenScale BTNnext;
	public TweenScale BTNreplay;
	public TweenScale BTNhome;	
	public TweenPosition pipeCreatures;
    public TweenPosition pipeScore;
    public TweenScale splash;
	public TweenPosition pipePause;
    public TweenScale checkBoxSound;
    public TweenScale soundLabel;

	[Header("UI")]      
	public UISprite sprite_pause;
	public UISprite BTN_spriteNext;
	public UILabel LBL_pause;
	public GameObject BTN_settings;
	public GameObject BTN_back;
	public UISprite icon_sound;
	public TranslatedString ts_pause;
	public TranslatedString ts_settings;

	public GameObject panelPause;
	public GameObject panelSettings;

    /// <summary>
    /// Set by EndLoading. While it is true, the next DisablePausePanel call only clears it and
    /// leaves the panel active.
    /// </summary>
    private bool isLoading;

	public UILabel lbl_level;
	public UILabel lbl_highScore;
	public TranslatedString ts_chapter;
	public TranslatedString ts_highScore;

    public GameObject panelTuto;
    public Transform modeleNinepatchTuto;
    /// <summary>
    /// Height scale given to both popup nine-patch models in Awake, so they start squashed until
    /// their TweenScale plays forward.
    /// </summary>
    private float initNinepatchSize = 0.11f;
    private float targetNinepatchSize = 1f;
    /// <summary>
    /// Splash local y read in Awake. GoodJob and the arcade branch of GameOver restore it, because
    /// the non-arcade branch of GameOver moves the splash in world space.
    /// </summary>
    private float initPosSplash;

    public bool isGameOver;
    public bool isGoodJob;
    public bool isTuto;

	/// <summary>
	/// Captured in Awake so the grey tint that GoodJob applies on the final level can be reverted
	/// by later wins and by Reset.
	/// </summary>
	private Color BTN_Next_InitColor;

    [Header("SFX")]      
    public RefAudioClip sfx_checkerGoodJob;
    public RefAudioClip sfx_showPopup;
    public RefAudioClip sfx_hidePopup;
    public RefAudioClip sfx_jingleGoodJob;
    public RefAudioClip sfx_besiole1;
    public RefAudioClip sfx_besiole2;
    public RefAudioClip sfx_besiole3;
    public RefAudioClip sfx_besiole4;
    public RefAudioClip sfx_besiole5;
    public RefAudioClip sfx_besiole6;
    public RefAudioClip sfx_besiole7;
    public RefAudioClip sfx_besiole8;
    public RefAudioClip sfx_besiole9;
    public RefAudioClip sfx_besiole10;
    public RefAudioClip sfx_besiole11;

    /// <summary>
    /// Picks the DisactivateTuto branch: true fades the content in, false slides the whole panel
    /// back out.
    /// </summary>
    private bool showTutoContent;

    public GameObject panelUnityAds;
    public Transform modeleNinepatchUnityAds;

    public bool isUnityAds;

    /// <summary>
    /// Same role as showTutoContent, but for the ads popup and DisactivateUnityAds.
    /// </summary>
    private bool showUnityAdsContent;

    /// <summary>
    /// Set by ShowUnityAds and cleared in Update once the content is hidden and the slide tween has
    /// stopped.
    /// </summary>
    public bool isShowUnityAds;

    void Awake()    {
        // Read before any tween moves the splash, so it holds the scene's placed height.
        initPosSplash = splash.transform.localPosition.y;

        background.ResetToBeginning();
	    
		// Button press scaling stays off while the panel is hidden. PanelMove enables it on show
		// and disables it again on hide.
		BTNnext.GetComponent<ButtonScale>().enabled = false;
        BTNreplay.GetComponent<ButtonScale>().enabled = false;
        BTNhome.GetComponent<ButtonScale>().enabled = false;

        BTNnext.ResetToBeginning();
        BTNreplay.ResetToBeginning();
        BTNhome.ResetToBeginning();
        
        pipeCreatures.ResetToBeginning();
		pipeScore.ResetToBeginning();
        splash.ResetToBeginning();
        pipePause.ResetToBeginning();

        BTN_settings.GetComponent<ButtonScale>().enabled = false;
        BTN_settings.SetActive(true);

		LBL_pause.text = ts_pause.str;

        // SaveVar can be absent this early. In that case the sound icon keeps whatever sprite it
        // already had.
        if (SaveVar.Instance != null)
        {
            Sound(SaveVar.Instance.prefSounds.val);
        }

        modeleNinepatchTuto.GetComponent<TweenScale>().ResetToBeginning();
        panelTuto.GetComponent<TweenPosition>().ResetToBeginning();

        // Assigning a Vector2 to localScale converts it implicitly with z = 0, so only x survives
        // from the old scale and y becomes 0.11.
        modeleNinepatchTuto.localScale = new Vector2(modeleNinepatchTuto.localScale.x, initNinepatchSize);

        // Child fades start transparent, so the tutorial content stays invisible until
        // DisactivateTuto plays them forward.
        TweenAlpha[] tweenAlpha = panelTuto.GetComponentsInChildren<TweenAlpha>();

        for (int i = 0; i < tweenAlpha.Length; i++)
        {
            tweenAlpha[i].ResetToBeginning();
        }
        isGameOver = isGoodJob = false;
        isTuto = false;

		BTN_Next_InitColor = button_next.GetComponent<UISprite>().color;

        modeleNinepatchUnityAds.GetComponent<TweenScale>().ResetToBeginning();
        panelUnityAds.GetComponent<TweenPosition>().ResetToBeginning();

        modeleNinepatchUnityAds.localScale = new Vector2(modeleNinepatchUnityAds.localScale.x, initNinepatchSize);

        // The same reset is applied to the ads popup's children, reusing the array variable.
        tweenAlpha = panelUnityAds.GetComponentsInChildren<TweenAlpha>();

        for (int i = 0; i < tweenAlpha.Length; i++)
        {
            tweenAlpha[i].ResetToBeginning();
        }
        isGameOver = isGoodJob = false;
        isUnityAds = false;
    }
		
    void Start()    
    {
		// Fixed local end point for the creature pipe slide, 70.5 units up.
		pipeCreatures.to = new Vector3(0, 70.5f, 0);

        // The score pipe only has a role in arcade mode, where GameOver shows the score and high
        // score.
        if (!LevelGenerator.Instance.isArcadeMode)
        {
            pipe_score.SetActive(false);
        }

        // 15% of the screen height, measured from the bottom, converted to world space. On a 1080
        // px screen that is 162 px. The panel's world y is then added so the buttons sit relative
        // to tp_panel.
        float s = (Screen.height * 0.15f);
        Vector3 dist = this.GetComponent<Camera>().ScreenToWorldPoint(new Vector3(0, s, 0));
        button_home.position = new Vector3(button_home.position.x, dist.y + tp_panel.transform.position.y, button_home.position.z);
        initHomePos = button_home.localPosition;

        button_replay.position = new Vector3(button_replay.position.x, dist.y + tp_panel.transform.position.y, button_replay.position.z);
        initReplayPos = button_replay.localPosition;

        button_next.position = new Vector3(button_next.position.x, dist.y + tp_panel.transform.position.y, button_next.position.z);
        initNextPos = button_next.localPosition;
        
        // The pause pipe ends at 89% of the screen height. Dividing by the root's y scale
        // expresses that world height in the tween's local units.
        float s2 = (Screen.height * 0.89f);
        Vector3 dist2 = this.GetComponent<Camera>().ScreenToWorldPoint(new Vector3(0, s2, 0));
        pipePause.to = new Vector3(0f, dist2.y / transform.root.localScale.y, 0f);

        // The overlay starts hidden. This call also switches the banners so that only banner 2 is
        // requested.
        DisablePausePanel();
    }

    private void Update()
    {
        // isShowUnityAds is cleared only after HideUnityAds has set showUnityAdsContent to false
        // and the slide tween has disabled itself at its end.
        if (isShowUnityAds == true)
        {          
            if (!showUnityAdsContent)
            {
                if (panelUnityAds.GetComponent<TweenPosition>().enabled == false)
                {
                    isShowUnityAds = false;
                }
            }
        }
    }

    public void PanelMove()    
    {
        // Show branch. It only plays the tweens; Pause, GoodJob or GameOver must already have
        // chosen which objects are active.
        if (b_showPanel == true)
        {
            // On active le panel de pause
            panelPause.SetActive(true);

            // On enlève la fonction DisablePanel qui se lance par défaut dans l'events pour cacher le panel
            background.onFinished.RemoveAt(0);
            // RemoveAt(0) needs at least one entry in the list. It assumes that the first entry is
            // the DisablePausePanel delegate, so the fade-in does not immediately hide the panel
            // again.
            background.PlayForward();
            BTNnext.PlayForward();
            BTNreplay.PlayForward();
            BTNhome.PlayForward();

            BTNnext.GetComponent<ButtonScale>().enabled = true;
            BTNreplay.GetComponent<ButtonScale>().enabled = true;
            BTNhome.GetComponent<ButtonScale>().enabled = true;

            BTN_settings.GetComponent<ButtonScale>().enabled = true;

            pipePause.PlayForward();

            // Chapter and level numbers use 20 levels per chapter. Example: currentLevelName 45
            // with currentLevel not a multiple of 20 gives chapter 45/20+1 = 3 and level
            // (2.25-2)*20 = 5, shown as "3-5". A name of 40 with currentLevel a multiple of 20
            // gives chapter 2 and level (2-1)*20 = 20.
            int chapterNumber = 0;
			int levelInChapter = 0;

			if (SaveVar.Instance.isHardMode)
			{
				// The multiple-of-20 test reads currentLevel, while both divisions read
				// currentLevelName.
				if (SaveVar.Instance.currentLevel % 20 != 0)
				{
					chapterNumber = (SaveVar.Instance.currentLevelName / 20) + 1;
				}
				else
				{
					chapterNumber = SaveVar.Instance.currentLevelName / 20;
				}

				// The float cast keeps the fraction. Integer division here would make
				// levelInChapter 0 or a multiple of 20.
				levelInChapter = (int)(((float)SaveVar.Instance.currentLevelName / 20 - (chapterNumber - 1)) * 20);

				if (lbl_highScore.gameObject.activeSelf)
				{
					lbl_highScore.gameObject.SetActive(false);
				}
				lbl_level.text = string.Format(ts_chapter.str, chapterNumber) + "-" + levelInChapter;
			}
			else if (SaveVar.Instance.isNormalMode)
			{
				if (SaveVar.Instance.currentLevel % 20 != 0)
				{
					chapterNumber = (SaveVar.Instance.currentLevelName / 20) + 1;
				}
				else
				{
					chapterNumber = SaveVar.Instance.currentLevelName / 20;
				}

				levelInChapter = (int)(((float)SaveVar.Instance.currentLevelName / 20 - (chapterNumber - 1)) * 20);

				if (lbl_highScore.gameObject.activeSelf)
				{
					lbl_highScore.gameObject.SetActive(false);
				}
				lbl_level.text = string.Format(ts_chapter.str, chapterNumber) + "-" + levelInChapter;
			}
			else if (SaveVar.Instance.isArcadeMode)
			{
				if (lbl_level.gameObject.activeSelf)
				{
					lbl_level.gameObject.SetActive(false);
				}
                lbl_highScore.text = ts_highScore.str + " : " + SaveVar.Instance.prefHighScore.val;
			}

            // b_isEnd false means the game was paused mid-level. Every banner is hidden first and
            // then banner 1 is shown, so at most that one stays requested. The next button's
            // sprite differs between the paused case and the end-of-level case.
            if (GameManager.Instance.b_isEnd == false)
            {
                PluginScript.Instance.hidePub(0);
                PluginScript.Instance.hidePub(1);
                PluginScript.Instance.hidePub(2);
                PluginScript.Instance.showPub(1);
				BTN_spriteNext.spriteName = "ICN_arrow_256";
            }
            else
            {
				BTN_spriteNext.spriteName = "ICN_next";
            }
        }
        else
        {
            // Hide branch. The button scales are disabled first so that no press lands during the
            // reverse animation.
            background.PlayReverse();
            BTNnext.GetComponent<ButtonScale>().enabled = false;
        	BTNreplay.GetComponent<ButtonScale>().enabled = false;
        	BTNhome.GetComponent<ButtonScale>().enabled = false;
			BTN_settings.GetComponent<ButtonScale>().enabled = false;
            BTNnext.PlayReverse();
            BTNreplay.PlayReverse();
            BTNhome.PlayReverse();
            splash.PlayReverse();
            pipePause.PlayReverse();

            // Re-attached on every hide, so the panel is deactivated once the background has faded
            // back out. The show branch removes it again.
            background.onFinished.Add(new EventDelegate(this, "DisablePausePanel"));
        }       
       
    }

    public void GoodJob()    
    {
        Debug.Log("good job");

        // Chaques 10 victoires on affiche le popup rate me
        SaveVar.Instance.prefNumberGame.val++;
        if (SaveVar.Instance.prefNumberGame.val % 10 == 0 && !SaveVar.Instance.neverAsk.val)
        {
            SaveVar.Instance.GoAskForRate();
        }

        isGoodJob = true;
        isGameOver = false;

        // Undoes any world-space move of the splash left over from GameOver's non-arcade branch.
        splash.transform.localPosition = new Vector3(splash.transform.localPosition.x, initPosSplash, splash.transform.localPosition.z);
        go_GoodJob.SetActive(true);
        // The raise is relative, so it accumulates. Two GoodJob calls without a Reset in between
        // lift the buttons 356 units, and Reset's restore of the initial positions is what cancels
        // it.
        button_home.transform.localPosition += new Vector3(0,178,0);
        button_replay.transform.localPosition += new Vector3(0,178,0);
        button_next.transform.localPosition += new Vector3(0,178,0);
        button_next.gameObject.SetActive(true);
        pipe_creatures.SetActive(true);
        pipeCreatures.PlayForward();
        splash.PlayForward();
        go_Pause.SetActive(false);
        b_showPanel = true;
        UIL_endMessage.text = ts_goodJob.str;

        // ======== Conditions pour débloquer des bonheurs =======

        // Heureux solo
        string s = SaveVar.Instance.prefLevelsStats[SaveVar.Instance.currentLevel].Substring(1,1);
        bool happy_0 = false;
        if (s == "T")       // Si le niveau a été validé avec le bonheur 1 seul fois
        {
            if (SaveVar.Instance.isNormalMode)
            {
                AchievementsManager.Instance.Show_Achievement(AchievementsManager.Achievement.A_Normal0Creature);
            }
            if (SaveVar.Instance.isHardMode)
            {
                AchievementsManager.Instance.Show_Achievement(AchievementsManager.Achievement.A_Hard0Creature);
            }
            happy_0 = true;      
        }

       // Heureux duo
        string d = SaveVar.Instance.prefLevelsStats[SaveVar.Instance.currentLevel].Substring(2,1);
        bool happy_1 = false;
        if (d == "T")
        {
            if (SaveVar.Instance.isNormalMode)
            {
                AchievementsManager.Instance.Show_Achievement(AchievementsManager.Achievement.A_Normal1Creature);
            }
            if (SaveVar.Instance.isHardMode)
            {
                AchievementsManager.Instance.Show_Achievement(AchievementsManager.Achievement.A_Hard1Creature);
            }
            happy_1 = true;
        }

        // Heureux trio
        string t = SaveVar.Instance.prefLevelsStats[SaveVar.Instance.currentLevel].Substring(3,1);
        bool happy_2 = false;
        if (t == "T")
        {
            if (SaveVar.Instance.isNormalMode)
            {
                AchievementsManager.Instance.Show_Achievement(AchievementsManager.Achievement.A_Normal2Creatures);
            }
            if (SaveVar.Instance.isHardMode)
            {
                AchievementsManager.Instance.Show_Achievement(AchievementsManager.Achievement.A_Hard2Creatures);
            }
            happy_2 = true;
        }

        // Heureux quatuor
        string q = SaveVar.Instance.prefLevelsStats[SaveVar.Instance.currentLevel].Substring(4,1);
        bool happy_3 = false;
        if (q == "T")
        {
            if (SaveVar.Instance.isNormalMode)
            {
                AchievementsManager.Instance.Show_Achievement(AchievementsManager.Achievement.A_Normal3Creatures);
            }
            if (SaveVar.Instance.isHardMode)
            {
                AchievementsManager.Instance.Show_Achievement(AchievementsManager.Achievement.A_Hard3Creatures);
            }
            happy_3 = true;
        }

        // Creatures found earlier are shown from the start, so Check_Creatures only animates and
        // saves markers that are still inactive.
        creature_0.SetActive(happy_0);
        creature_1.SetActive(happy_1);
        creature_2.SetActive(happy_2);
        creature_3.SetActive(happy_3);

        if (SaveVar.Instance.isHardMode)
        {
            // The achievement fires when maxTime_Timer minus f_timer is 2 or less. Example: 60 -
            // 58.5 = 1.5 qualifies.
            float timeForLevel = GameManager.Instance.maxTime_Timer - GameManager.Instance.f_timer;
            if(timeForLevel <= 2)
            {
                AchievementsManager.Instance.Show_Achievement(AchievementsManager.Achievement.A_OnTheEdge);
            }
        }

        // Every banner is hidden first so that only banner 2 remains requested on the win screen.
        PluginScript.Instance.hidePub(0);
        PluginScript.Instance.hidePub(1);
        PluginScript.Instance.hidePub(2);
        PluginScript.Instance.showPub(2);

		// The final level number is the total chapter count times 20. For example, 5 + 1 chapters
		// gives level 120, and on that level the next arrow is greyed.
		if (SaveVar.Instance.currentLevelName == (SaveVar.Instance.ChaptersPerMode + SaveVar.Instance.AdditionalChaptersPerMode)*20)
		{
			//La flèche passe en gris clair
			button_next.GetComponent<UISprite>().color = new Color(0.5f, 0.5f, 0.5f, 0.8f);
		}
		else
		{
			// Restoring the color on other levels keeps an earlier grey tint from carrying over.
			button_next.GetComponent<UISprite>().color = BTN_Next_InitColor;
		}
    }

    /// <summary>
    /// Only chooses which objects are active. The animation starts when PanelMove runs with
    /// b_showPanel set to true.
    /// </summary>
    public void Pause()   
    {
        go_GoodJob.SetActive(false);
        button_next.gameObject.SetActive(true);
        pipe_creatures.SetActive(true);
        go_Pause.SetActive(true);
        b_showPanel = true;
    }

    public void GameOver()    
    {
        Debug.Log("game over");
        isGameOver = true;
        isGoodJob = false;

        // The end-of-game layout reuses the same message container as the win screen.
        go_GoodJob.SetActive(true);
        splash.PlayForward();

        pipeScore.PlayForward();
        pipe_creatures.SetActive(false);
        go_Pause.SetActive(false);
        button_next.gameObject.SetActive(false);
        
        // The next button is hidden, so home and replay are spread to a third and two thirds of
        // the screen width. On a 900 px wide screen that is x = 300 and x = 600 px, converted to
        // world x.
        float s = (Screen.width * 0.33333333f);
        float s2 = (Screen.width * 0.66666666f);
        Vector3 dist = this.GetComponent<Camera>().ScreenToWorldPoint(new Vector3(s, 0, 0));
        Vector3 dist2 = this.GetComponent<Camera>().ScreenToWorldPoint(new Vector3(s2, 0, 0));
        button_home.position = new Vector3(dist.x, button_home.position.y, button_home.position.z);
        button_replay.position = new Vector3(dist2.x, button_replay.position.y, button_replay.position.z);

        b_showPanel = true;

        // Story modes place both buttons at 15% of the screen height and the splash at 85%, all in
        // world space.
        if (!LevelGenerator.Instance.isArcadeMode)
        {
            float s3 = (Screen.height * 0.15f);
            float s4 = (Screen.height * 0.85f);
            Vector3 dist3 = this.GetComponent<Camera>().ScreenToWorldPoint(new Vector3(0, s3, 0));
            button_home.position = new Vector3(button_home.position.x, dist3.y, button_home.position.z);

            Vector3 dist4 = this.GetComponent<Camera>().ScreenToWorldPoint(new Vector3(0, s4, 0));

            button_replay.position = new Vector3(button_replay.position.x, dist3.y, button_replay.position.z);

            splash.transform.position = new Vector3(splash.transform.position.x, dist4.y, splash.transform.position.z);
            UIL_endMessage.text = ts_gameOver.str;

            PluginScript.Instance.hidePub(0);
            PluginScript.Instance.hidePub(1);
            PluginScript.Instance.hidePub(2);
            PluginScript.Instance.showPub(1);
        }
        else
        {
            // Chaques 10 victoires on affiche le popup rate me
            SaveVar.Instance.prefNumberGame.val++;
            if (SaveVar.Instance.prefNumberGame.val % 10 == 0 && !SaveVar.Instance.neverAsk.val)
            {
                SaveVar.Instance.GoAskForRate();
            }

            // On remonte les placeholders boutons et splash
            splash.transform.localPosition = new Vector3(splash.transform.localPosition.x, initPosSplash, splash.transform.localPosition.z);
            button_home.localPosition = new Vector3(button_home.localPosition.x, -225, button_home.localPosition.z);
            button_replay.localPosition = new Vector3(button_replay.localPosition.x, -225, button_replay.localPosition.z);
            
            UIL_endMessage.text = ts_timeUp.str;

            // The comparison is strict, so equalling the high score neither submits nor saves. The
            // save is delayed 0.5 s after the leaderboard submission.
            if (GameManager.Instance.score > SaveVar.Instance.prefHighScore.val)
            {
                SaveVar.Instance.prefHighScore.val = GameManager.Instance.score;
                PluginScript.Instance.submitScore("com.renrivan.game.Plumber2.Leaderboard", SaveVar.Instance.prefHighScore.val);
                Debug.Log("On appelle save data dans 0.5 secondes");
                StartCoroutine(Delay_SaveData(0.5f));
            }
                UIL_score.text = GameManager.Instance.score.ToString();
            UIL_highScore.text = SaveVar.Instance.prefHighScore.val.ToString();

            PluginScript.Instance.track("timeup/arcade");

            // On affiche les teubsés si highscore atteinds
            if (SaveVar.Instance.prefHighScore.val >= 1000)
            {
                AchievementsManager.Instance.Show_Achievement(AchievementsManager.Achievement.A_ArcadeRookie);
            }
            if (SaveVar.Instance.prefHighScore.val >= 5000)
            {
                AchievementsManager.Instance.Show_Achievement(AchievementsManager.Achievement.A_ArcadeExpert);
            }
            if (SaveVar.Instance.prefHighScore.val >= 10000)
            {
                AchievementsManager.Instance.Show_Achievement(AchievementsManager.Achievement.A_ArcadeMaster);
            }

            // Arcade time-up ends with banner 2 only, the story game over with banner 1 only.
            PluginScript.Instance.hidePub(0);
            PluginScript.Instance.hidePub(1);
            PluginScript.Instance.hidePub(2);
            PluginScript.Instance.showPub(2);
        }
    }

    /// <summary>
    /// WaitForSeconds runs on scaled time, so while a popup holds Time.timeScale at 0 the save
    /// waits until time resumes.
    /// </summary>
    IEnumerator Delay_SaveData(float delay)
    {
        yield return new WaitForSeconds(delay);

        CloudManager.Instance.saveData();
        Debug.Log("On appelle save data");
    }

    /// <summary>
    /// Reveals the marker chosen by i_creaturesNumber the first time it is found. A marker that is
    /// already active is skipped, so nothing plays, saves or reports twice.
    /// </summary>
    public void Check_Creatures()
    {
        switch(i_creaturesNumber)
        {
            case 0:
                if(creature_0.activeSelf == false)
                {
                    // On joue le son
                    if(SaveVar.Instance.prefSounds.val)
                    {
                        // The sound plays only when sounds are enabled in the preferences.
                        SoundEventManager.I.Play(sfx_checkerGoodJob, 0.7f);
                    }
                    // On joue l'anim
                    creature_0.GetComponent<TweenScale>().ResetToBeginning();
                    // Each tween is reset before it plays, so the pop-in restarts from its first
                    // frame even if it ran before.
                    creature_0.GetComponent<TweenScale>().PlayForward();
                    creature_0.GetComponent<TweenAlpha>().ResetToBeginning();
                    creature_0.GetComponent<TweenAlpha>().PlayForward();

                    // On check l'achievements
                    if (SaveVar.Instance.isNormalMode)
                    {
                        AchievementsManager.Instance.Show_Achievement(AchievementsManager.Achievement.A_Normal0Creature);
                    }
                    if (SaveVar.Instance.isHardMode)
                    {
                        AchievementsManager.Instance.Show_Achievement(AchievementsManager.Achievement.A_Hard0Creature);
                    }

                    // On sauvegarde

                    Debug.Log("On appelle save data dans 0.5 secondes");
                    // The cloud save runs 0.5 s later through Delay_SaveData instead of inline.
                    StartCoroutine(Delay_SaveData(0.5f));

                    // On active le sprite pour les fois d'après
                    creature_0.SetActive(true);
                }
                break;
            case 1:
                if(creature_1.activeSelf == false)
                {
                    // On joue le son
                    if(SaveVar.Instance.prefSounds.val)
                    {
                        SoundEventManager.I.Play(sfx_checkerGoodJob, 0.7f);
                    }
                    // On joue l'anim
                    creature_1.GetComponent<TweenScale>().ResetToBeginning();
                    creature_1.GetComponent<TweenScale>().PlayForward();
                    creature_1.GetComponent<TweenAlpha>().ResetToBeginning();
                    creature_1.GetComponent<TweenAlpha>().PlayForward();

                    // On check l'achievements
                    if (SaveVar.Instance.isNormalMode)
                    {
                        AchievementsManager.Instance.Show_Achievement(AchievementsManager.Achievement.A_Normal1Creature);
                    }
                    if (SaveVar.Instance.isHardMode)
                    {
                        AchievementsManager.Instance.Show_Achievement(AchievementsManager.Achievement.A_Hard1Creature);
                    }

                    // On sauvegarde
                    Debug.Log("On appelle save data dans 0.5 secondes");
                    StartCoroutine(Delay_SaveData(0.5f));

                    // On active le sprite pour les fois d'après
                    creature_1.SetActive(true);
                }
                break;
            case 2:
                if(creature_2.activeSelf == false)
                {
                    // On joue le son
                    if(SaveVar.Instance.prefSounds.val)
                    {
                        SoundEventManager.I.Play(sfx_checkerGoodJob, 0.7f);
                    }
                    // On joue l'anim
                    creature_2.GetComponent<TweenScale>().ResetToBeginning();
                    creature_2.GetComponent<TweenScale>().PlayForward();
                    creature_2.GetComponent<TweenAlpha>().ResetToBeginning();
                    creature_2.GetComponent<TweenAlpha>().PlayForward();

                    // On check l'achievements
                    if (SaveVar.Instance.isNormalMode)
                    {
                        AchievementsManager.Instance.Show_Achievement(AchievementsManager.Achievement.A_Normal2Creatures);
                    }
                    if (SaveVar.Instance.isHardMode)
                    {
                        AchievementsManager.Instance.Show_Achievement(AchievementsManager.Achievement.A_Hard2Creatures);
                    }
                    // On sauvegarde
                    Debug.Log("On appelle save data dans 0.5 secondes");
                    StartCoroutine(Delay_SaveData(0.5f));

                    // On active le sprite pour les fois d'après
                    creature_2.SetActive(true);
                }
                break;
            case 3:
                if(creature_3.activeSelf == false)
                {
                    // On joue le son
                    if(SaveVar.Instance.prefSounds.val)
                    {
                        SoundEventManager.I.Play(sfx_checkerGoodJob, 0.7f);
                    }
                    // On joue l'anim
                    creature_3.GetComponent<TweenScale>().ResetToBeginning();
                    creature_3.GetComponent<TweenScale>().PlayForward();
                    creature_3.GetComponent<TweenAlpha>().ResetToBeginning();
                    creature_3.GetComponent<TweenAlpha>().PlayForward();

                    // On check l'achievements
                    if (SaveVar.Instance.isNormalMode)
                    {
                        AchievementsManager.Instance.Show_Achievement(AchievementsManager.Achievement.A_Normal3Creatures);
                    }
                    if (SaveVar.Instance.isHardMode)
                    {
                        AchievementsManager.Instance.Show_Achievement(AchievementsManager.Achievement.A_Hard3Creatures);
                    }
                    // On sauvegarde
                    Debug.Log("On appelle save data dans 0.5 secondes");
                    StartCoroutine(Delay_SaveData(0.5f));
                    // On active le sprite pour les fois d'après
                    creature_3.SetActive(true);
                }
                break;
        }

        // Si les 4 heureux sont trouvés on affiche le tropheu "Grand maître de l'heureux"
        if (creature_0.activeSelf && creature_1.activeSelf && creature_2.activeSelf && creature_3.activeSelf)
        {
            if (SaveVar.Instance.isNormalMode)
            {
                AchievementsManager.Instance.Show_Achievement(AchievementsManager.Achievement.A_NormalCrown);
            }
            if (SaveVar.Instance.isHardMode)
            {
                AchievementsManager.Instance.Show_Achievement(AchievementsManager.Achievement.A_HardCrown);
            }
        }
    }

    /// <summary>
    /// Returns the overlay to its pre-level state: flags cleared, markers hidden, counters zeroed,
    /// buttons back at their recorded positions, and tweens reversed.
    /// </summary>
    public void Reset()   
    {
        
        isTuto = false;
        isUnityAds = false;
        isGoodJob = isGameOver = false;
        // Drops every delegate added by EndLoading, so stale DisablePausePanel callbacks cannot
        // fire on the next load fade.
        BGloading.onFinished.Clear();
        BGloading.ResetToBeginning();

        PluginScript.Instance.hidePub(0);
        PluginScript.Instance.hidePub(1);
        PluginScript.Instance.hidePub(2);
        
        creature_0.SetActive(false);
        creature_1.SetActive(false);
        creature_2.SetActive(false);
        creature_3.SetActive(false);

        i_creaturesNumber = i_startsNumber = 0;

        button_home.localPosition = initHomePos;
        button_replay.localPosition = initReplayPos;
        button_next.localPosition = initNextPos;

		// Color equality here matches the exact grey that GoodJob assigns on the final level.
		if (this.button_next.GetComponent<UISprite> ().color == new Color (0.5f, 0.5f, 0.5f, 0.8f))
		{
			button_next.GetComponent<UISprite>().color = BTN_Next_InitColor;
		}

        splash.PlayReverse();
        pipeCreatures.PlayReverse();

        // The score pipe is re-enabled only in arcade mode, mirroring Start.
        if (LevelGenerator.Instance.isArcadeMode)
        {
            pipe_score.SetActive(true);
            pipeScore.PlayReverse();
        }
        else
        {
            pipe_score.SetActive(false);
        }
    }

    /// <summary>
    /// Runs as a finish callback for the background and loading tweens. After EndLoading, the first
    /// call only consumes the isLoading flag and keeps the panel active.
    /// </summary>
    public void DisablePausePanel()
    {
        if (!isLoading)
        {
            panelPause.SetActive(false);
            PluginScript.Instance.hidePub(0);
            PluginScript.Instance.hidePub(1);
            PluginScript.Instance.hidePub(2);

            // Every banner is hidden first, so banner 2 is the only one requested after the panel
            // closes.
            PluginScript.Instance.showPub(2);
        }
        else
        {
            isLoading = false;
        }
    }

	/// <summary>
	/// Adds a delegate on every call without removing older ones; Reset clears the list. The fade
	/// restarts from the beginning each time.
	/// </summary>
	public void EndLoading()
	{
        isLoading = true;
        BGloading.onFinished.Add(new EventDelegate(this, "DisablePausePanel"));
		BGloading.ResetToBeginning();
		BGloading.PlayForward();
	}

    /// <summary>
    /// Swaps the icon between the two sprite names according to the flag.
    /// </summary>
    public void Sound(bool isActivate)
    {
        if (isActivate)
        {
            icon_sound.spriteName = "ICN_sound";
        }
        else
        {
            icon_sound.spriteName = "ICN_sound_off";
        }
    }

    /// <summary>
    /// Slides the tutorial panel in and freezes scaled time. ShowTuto's from-position branch is
    /// what sets Time.timeScale back to 1.
    /// </summary>
    public void Go_Tuto()
    {
        isTuto = true;
        if (SaveVar.Instance.prefSounds.val)
        {
        	SoundEventManager.I.Play(sfx_showPopup, 0f);
        }
        panelTuto.GetComponent<TweenPosition>().PlayForward();
        Time.timeScale = 0;
    }

    public void ShowTuto()
    {
        // Vector3 equality is approximate, so the panel counts as arrived when it is within a tiny
        // distance of the tween's to value.
        if (panelTuto.transform.localPosition == panelTuto.GetComponent<TweenPosition>().to)
        {
            if (SaveVar.Instance.prefSounds.val)
            {
            	SoundEventManager.I.Play(sfx_hidePopup, 0f);
            }
            modeleNinepatchTuto.GetComponent<TweenScale>().PlayForward();

            showTutoContent = true;

            // showTutoContent is true at this point, so this call fades the content in instead of
            // sliding the panel out.
            DisactivateTuto();
        }

        // Reached when the slide has returned to its start, which ends the tutorial and unfreezes
        // time.
        if (panelTuto.transform.localPosition == panelTuto.GetComponent<TweenPosition>().from)
        {
            isTuto = false;
            Time.timeScale = 1;
        }
    }

    /// <summary>
    /// Closes the tutorial in two stages: the content fades out and the nine-patch shrinks, then
    /// DisactivateTuto slides the panel away.
    /// </summary>
    public void HideTuto()
    {
        TweenAlpha[] tweenAlpha = panelTuto.GetComponentsInChildren<TweenAlpha>();

        for (int i = 0; i < tweenAlpha.Length; i++)
        {
            // A delay of 0 makes the content vanish immediately; DisactivateTuto sets a 0.4 s
            // delay when showing.
            tweenAlpha[i].delay = 0f;
            tweenAlpha[i].PlayReverse();
        }

        panelTuto.GetComponent<TutoPanel>().btn_OK.ResetToBeginning();
        // Only the CH_Timer tutorial type shows the arrow, so only that type needs it hidden.
        if (panelTuto.GetComponent<TutoPanel>().type == TutoPanel.parametters.CH_Timer)
            panelTuto.GetComponent<TutoPanel>().tutoArrow.gameObject.SetActive(false);


        // The close sound is skipped while the loading overlay is visible or the game is paused.
        if (SaveVar.Instance.prefSounds.val && this.BGloading.GetComponent<UIPanel>().alpha == 0 && GameManager.Instance.b_isPause == false)
        {
            SoundEventManager.I.Play(sfx_hidePopup, 0f);
        }

        modeleNinepatchTuto.GetComponent<TweenScale>().PlayReverse();

        showTutoContent = false;

        DisactivateTuto();
    }

    /// <summary>
    /// Either slides the panel out when the content is off, or fades the content and OK button in
    /// when it is on.
    /// </summary>
    public void DisactivateTuto()
    {
        if (!showTutoContent)
        {

            panelTuto.GetComponent<TweenPosition>().PlayReverse();
        }
        else
        {
            TweenAlpha[] tweenAlpha = panelTuto.GetComponentsInChildren<TweenAlpha>();

            for (int i = 0; i < tweenAlpha.Length; i++)
            {
                // Content fades start 0.4 s after the call.
                tweenAlpha[i].delay = 0.4f;
                tweenAlpha[i].PlayForward();
            }

            panelTuto.GetComponent<TutoPanel>().btn_OK.PlayForward();
            if (panelTuto.GetComponent<TutoPanel>().type == TutoPanel.parametters.CH_Timer)
            {
                // The arrow is moved to its anchor before it is activated, so it never appears at
                // a stale position.
                panelTuto.GetComponent<TutoPanel>().tutoArrow.position = panelTuto.GetComponent<TutoPanel>().arrowPosition.position;
                panelTuto.GetComponent<TutoPanel>().tutoArrow.gameObject.SetActive(true);
            }
        }
    }

    #region Unity Ads Panel
    #region Public Functions

    /// <summary>
    /// Mirrors Go_Tuto for the ads popup: it slides in and freezes scaled time until ShowUnityAds
    /// sees the panel back at its from position.
    /// </summary>
    public void Go_UnityAds()
    {
        isUnityAds = true;
         if (SaveVar.Instance.prefSounds.val)
        {
            SoundEventManager.I.Play(sfx_showPopup, 0f);
        }
        panelUnityAds.GetComponent<TweenPosition>().PlayForward();
        Time.timeScale = 0;
    }

    public void ShowUnityAds()
    {
        // Arrival is tested with the same approximate Vector3 comparison as ShowTuto.
        if (panelUnityAds.transform.localPosition == panelUnityAds.GetComponent<TweenPosition>().to)
        {
            if (SaveVar.Instance.prefSounds.val)
            {
                SoundEventManager.I.Play(sfx_hidePopup, 0f);
            }

            modeleNinepatchUnityAds.GetComponent<TweenScale>().PlayForward();

            showUnityAdsContent = true;

            // Marks the content as on screen; Update clears this flag once hiding has finished.
            isShowUnityAds = true;

            DisactivateUnityAds();
        }

        // Returning to the start position ends the popup and restores normal time.
        if (panelUnityAds.transform.localPosition == panelUnityAds.GetComponent<TweenPosition>().from)
        {
            isUnityAds = false;
            Time.timeScale = 1;
        }
    }

    /// <summary>
    /// Mirrors HideTuto: content fades out at once, the yes and no buttons are reinitialised, the
    /// nine-patch shrinks, and then the panel slides away.
    /// </summary>
    public void HideUnityAds()
    {
        TweenAlpha[] tweenAlpha = panelUnityAds.GetComponentsInChildren<TweenAlpha>();

        for (int i = 0; i < tweenAlpha.Length; i++)
        {
            tweenAlpha[i].delay = 0f;
            tweenAlpha[i].PlayReverse();
        }

       panelUnityAds.GetComponent<PopupUnityAds>().btn_Yes.GetComponent<ButtonScaleUnityAds>().InitParam();
        panelUnityAds.GetComponent<PopupUnityAds>().btn_No.GetComponent<ButtonScaleUnityAds>().InitParam();

        // Same sound guard as HideTuto: silent while the loading overlay is visible or the game is
        // paused.
        if (SaveVar.Instance.prefSounds.val && this.BGloading.GetComponent<UIPanel>().alpha == 0 && GameManager.Instance.b_isPause == false)
        {
            SoundEventManager.I.Play(sfx_hidePopup, 0f);
        }

        modeleNinepatchUnityAds.GetComponent<TweenScale>().PlayReverse();

        showUnityAdsContent = false;

        DisactivateUnityAds();
    }
    #endregion

    /// <summary>
    /// Mirrors DisactivateTuto, with the yes and no buttons taking the place of the OK button.
    /// </summary>
    public void DisactivateUnityAds()
    {
        if (!showUnityAdsContent)
        {

            panelUnityAds.GetComponent<TweenPosition>().PlayReverse();
        }
        else
        {
            TweenAlpha[] tweenAlpha = panelUnityAds.GetComponentsInChildren<TweenAlpha>();

            for (int i = 0; i < tweenAlpha.Length; i++)
            {
                // The same 0.4 s fade delay as the tutorial content.
                tweenAlpha[i].delay = 0.4f;
                tweenAlpha[i].PlayForward();
            }

            panelUnityAds.GetComponent<PopupUnityAds>().btn_Yes.PlayForward();
            panelUnityAds.GetComponent<PopupUnityAds>().btn_No.PlayForward();

        }
    }
	#endregion
}
