/*
 * Runs one pipe-puzzle scene: it sizes the board and the two gauges to the screen, traces water
 * from a start pipe through linked neighbours, and ends the level in normal, timed (hard) or
 * arcade mode. A rotate or refill triggers Check_ConnectToValve or its arcade variant. These walk
 * the grid and hand the result to SetImage or SetImage_ARCADE, which light connected pipes and,
 * when the end pipe is reached, start the water. Update drives the hard and arcade timers and the
 * Escape key. The end coroutines, NextLevel, Replay and Reset move between levels through SaveVar
 * and LevelGenerator. Arcade rounds continue through ARCADE_GoDestroy and EndMoving.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GameManager : MonoBehaviour {

	// SINGLETON ////
	static GameManager instance; 
	public static GameManager Instance {
		get{return instance;}
	}
	/////////////////
	[Header("[Variables Init Level]")]
	public Transform t_PipesHolder;
	public GaugesManager s_leftGauge;
	public GaugesManager s_rightGauge;
	/// <summary>
	/// The left and right limits are moved to 15% and 85% of the screen width in Init, and may be
	/// pulled in again by ResizeGame when the gauges are too tall.
	/// </summary>
	public Transform t_LimitLeft;
	public Transform t_LimitRight;
	public Transform t_LimitDown;
	public Transform t_LimitUp;
	
	[Header("[EnergyBar Toolkit Parametters]")]
    public float f_WaterSpeed;
    public Color c_startWaterColor;
    public Color[] randomWaterColor;
	/// <summary>
	/// Renderer templates; the blocked-pipe textures sit at baseTextureID + 8, so with IDs 0 to 2
	/// this array needs at least 11 entries for the tutorial blocked pipe.
	/// </summary>
	public EnergyBarToolkit.FilledRenderer3D[] modele;
	[Header("[Tuto]")]
	public GameObject TutoRotate;
	/// <summary>
	/// Counts arcade rounds completed since Reset; values 1 to 4 choose which tutorial bonus or
	/// blocked pipe is spawned, and 5 or more switches to random bonuses.
	/// </summary>
	public int TutoArcade_NumberEnds;
	
    [Header("[Variables IG]")]
	public bool b_isFirstLaunch = true;
	/// <summary>
	/// Pipes reached by the current water trace, in the order they were discovered; SetImage keeps
	/// it when the level ends and clears it otherwise.
	/// </summary>
	public List<PipeScript> l_allConnected;
	/// <summary>
	/// Stack of branch pipes found during a trace that still have to be walked; Check_ForgetPipes
	/// pops from its end.
	/// </summary>
	List<PipeScript> l_forgetPipeDet;
	public PipeScript s_startPipe;
	public PipeScript s_endPipe;
	/// <summary>
	/// Reset and ARCADE_GoDestroy both zero these; end_NumberPipeInstant is raised once for each
	/// pipe set to carry water when a level or arcade round ends.
	/// </summary>
	public int end_NumberPipe;
    public int end_NumberPipeInstant;

    public Camera camera_game;
    /// <summary>
    /// Arcade first-launch guard: the first SetImage_ARCADE pass only sets this flag, and the
    /// loading screen is ended on a later first-launch pass after Reset.
    /// </summary>
    bool canShow_LoadPanel;

    bool b_LeftGauge_Start;
	/// <summary>
	/// Stars still reachable in hard mode; Update lowers it from 3 to 0 as f_timer passes thirds of
	/// maxTime_Timer.
	/// </summary>
	int i_maxStars = 3;

    /// <summary>
    /// Seconds elapsed in the current timed or arcade run, compared against maxTime_Timer, which
    /// Init derives from the grid size.
    /// </summary>
    public float f_timer;
    public float maxTime_Timer;

	public bool b_isPause;
	public bool b_isEnd;

	[Header("[Variables Challenge]")]
	public List<EnergyBarToolkit.EnergyBar3DBase> l_allFatPipes;
	public Creature[] s_creatures;
	/// <summary>
	/// Number of creatures still in play, also used as an index: each lost star decrements it first
	/// and then clears the creature flag on l_allFatPipes at that index.
	/// </summary>
	public int creaturesDispo;
	/// <summary>
	/// Creatures reached by water when the level ended; Show_GoodJob uses it as the star count.
	/// </summary>
	int i_creaturesNumber;

	[Header("[Parametters Arcade]")]
	public int arcade_numberBlockedPipes;
	public int arcade_maxBlockedPipes;
	/// <summary>
	/// Bonus icons currently on the board; a new random bonus is only spawned while it is 0.
	/// </summary>
	public int arcade_numberBonus;
	public int arcade_maxBonus;

	[Header("[Variables Arcade]")]
	public List<PipeScript> l_startPipe;
	public List<PipeScript> l_endPipe;

	/// <summary>
	/// Pipes to remove when an arcade round completes; ARCADE_GoDestroy turns each into a falling
	/// physics copy and then clears the list.
	/// </summary>
	public List<GameObject> l_ARCADE_allNeedToDestroy;
    /// <summary>
    /// Per-pass record of x2 pipes already counted, so a pipe appearing twice in l_allConnected
    /// does not raise the multiplier twice.
    /// </summary>
    List<PipeScript> l_allBonusX2;
	/// <summary>
	/// Sprite names indexed by bonusID: 0 is the multiplier, 1 the timer, 2 the hammer, and -1
	/// means no bonus.
	/// </summary>
	public string[] bonus;
    public int score;
	/// <summary>
	/// Multiplier built while tracing (1, then 2, then +2 for each further x2 pipe); it is copied
	/// into currentCoefMultiplicator when an arcade round completes.
	/// </summary>
	public int coefMultiplocator_score;
	public int currentCoefMultiplicator;
	public UILabel label_Score;
	public UILabel bonusType;
	public TranslatedString ts_score;
	public TranslatedString ts_hammer;
	public TranslatedString ts_time;
	public CharAnim characterSpine;
	public Transform panelBonus;

	[Header("[Falling Pipes (Arcade)]")]
	public List<GameObject> l_stockPipesCopies;
	public List<GameObject> l_fallingPipes;
	public Transform t_stockPipeCopies;

	[Header("[Prefabs Particles]")]
	public ParticleSystem particle_explosion;
	public ParticleSystem particle_smoke;
	public Transform bubbleLeft;

	[Header("[UI]")]
	public GameObject go_buttonPause;
    public UIManager s_UIManager;
	public PausePanel s_pausePanel;
	
	[Header("[SFX]")]
	public AudioSource AS_water;
	public AudioSource AS_ambiance;
	public RefAudioClip refMove;
	public RefAudioClip refWater;
	public RefAudioClip refBestiole1;
	public RefAudioClip refBestiole2;
	public RefAudioClip refBestiole3;
	public RefAudioClip refClick;
	public RefAudioClip refBack;
	public RefAudioClip refOptions;
	public RefAudioClip refCatchBubble;
	public RefAudioClip refBubble1;
	public RefAudioClip refBubble2;
	public RefAudioClip refBubble3;
	public RefAudioClip refDebouche;
	public RefAudioClip refPoint;
	public RefAudioClip refBonusX2;
	public RefAudioClip refBonusHammer;
	public RefAudioClip refBonusTimer;
	public RefAudioClip refLooseBestiole;
	public RefAudioClip refVictory;
	public RefAudioClip refTimerEnd;
	public RefAudioClip refTimerTic;
	public RefAudioClip refTimerTac;
	public RefAudioClip refBestioleVoice1;
	public RefAudioClip refBestioleVoice2;
	public RefAudioClip refBestioleVoice3;
	public RefAudioClip refBestioleVoice4;
	public RefAudioClip refBestioleVoice5;
	public RefAudioClip refBestioleVoice6;
	public RefAudioClip refLooseBestioleVoice1;
	public RefAudioClip refLooseBestioleVoice2;
	public RefAudioClip refLooseBestioleVoice3;

	public RefAudioClip refRightGaugeWater;

	/// <summary>
	/// Lowered while a creature catch sound is recent, so a second catch sound in quick succession
	/// is delayed by 0.2 seconds.
	/// </summary>
	bool canPlay_CatchBestiole = true;
	
	[Header("[Others]")]
	public GameObject panelDialog;

	/// <summary>
	/// Set true once the ad-based second chance has been offered, so End_DelayGO goes straight to
	/// game over; Show_GameOver clears it again.
	/// </summary>
	public bool useUnityAds;

	#region ARCADE
	/// <summary>
	/// Bonuses collected by the current arcade trace; they persist only if the trace reaches an end
	/// pipe, otherwise SetImage_ARCADE clears them.
	/// </summary>
	bool takeHammer;
	bool takeTimer;

	/// <summary>
	/// Column chosen for the next tutorial bonus; bonusTutoDone ensures only one pipe in that
	/// column receives it per refill.
	/// </summary>
	int randomBonusTuto;
	bool bonusTutoDone;

	int randomNewBonus;
	int randomNewHammer;
	/// <summary>
	/// Ensures only one hammer is spawned while blocked pipes stay at or above the limit; it is
	/// cleared when the count drops below the limit.
	/// </summary>
	bool spawnHammer;

	#endregion


	
	/// <summary>
	/// Registers the singleton before other scripts' Start methods can read Instance, and hides the
	/// rotate hint until something enables it.
	/// </summary>
	void Awake(){
		instance = this;
		TutoRotate.SetActive(false);
	}

	/// <summary>
	/// Prepares a level: counters and lists, analytics, screen-based layout, timer length,
	/// creatures. ResizeGame reads the gauge segments and the limit transforms, so gauge generation
	/// and limit placement must come before it.
	/// </summary>
	public void Init(){
		
		// Undoes any timeScale left by a pause panel from the previous level.
		Time.timeScale = 1.0f;

		if(SaveVar.Instance != null && SaveVar.Instance.prefSounds.val){
			AS_ambiance.Play();
		}

		l_allFatPipes = new List<EnergyBarToolkit.EnergyBar3DBase>();

		l_startPipe = new List<PipeScript>();
	    l_endPipe = new List<PipeScript>();
		
		l_ARCADE_allNeedToDestroy = new List<GameObject>();

        l_allBonusX2 = new List<PipeScript>();
		bonusType.gameObject.SetActive(false);
		
		// Chapter is the level number divided by 20, rounded up; e.g. level 41 gives 41 % 20 = 1,
		// so chapter 3, and the tracked path ends in 03/01. Level 40 gives chapter 2.
		if(SaveVar.Instance != null && SaveVar.Instance.isNormalMode){
			int chapter = 0;
			if(SaveVar.Instance.currentLevelName % 20 != 0){
				chapter = (SaveVar.Instance.currentLevelName/20)+1;
			}else{
				chapter = SaveVar.Instance.currentLevelName/20;
			}
			SaveVar.Instance.prefLastChapterN.val = chapter;
			PluginScript.Instance.track("ingame/normal/" + chapter.ToString("D2") + "/" + (SaveVar.Instance.currentLevelName - (chapter - 1)*20).ToString("D2"));
			
		}else if(SaveVar.Instance != null && SaveVar.Instance.isHardMode){
			int chapter = 0;
			if(SaveVar.Instance.currentLevelName % 20 != 0){
				chapter = (SaveVar.Instance.currentLevelName/20)+1;
			}else{
				chapter = SaveVar.Instance.currentLevelName/20;
			}
			SaveVar.Instance.prefLastChapterH.val = chapter;
			PluginScript.Instance.track("ingame/timeattack/" + chapter.ToString("D2") + "/" + (SaveVar.Instance.currentLevelName - (chapter - 1)*20).ToString("D2"));
		
		}else if(SaveVar.Instance != null && SaveVar.Instance.isArcadeMode){
			PluginScript.Instance.track("ingame/arcade");
		}

        // The flag is set to true immediately before the test, so the left gauge is always the
        // start gauge here.
        b_LeftGauge_Start = true;
		if(b_LeftGauge_Start){
			s_leftGauge.b_isStartGauge = true;
			s_rightGauge.b_isStartGauge = false;
		}else{
			s_leftGauge.b_isStartGauge = false;
			s_rightGauge.b_isStartGauge = true;
		}
		
		// Pins the horizontal play area to 15%–85% of the screen width in world units, using only
		// the x of the projected points.
		float newLimitMinX = Screen.width * 0.15f;
	    float newLimitMaxX = Screen.width * 0.85f;
	    Vector3 newMinPointFromScreen = camera_game.ScreenToWorldPoint(new Vector3(newLimitMinX, 0, 0));
	    Vector3 newMaxPointFromScreen = camera_game.ScreenToWorldPoint(new Vector3(newLimitMaxX, 0, 0));
	    t_LimitLeft.position = new Vector3(newMinPointFromScreen.x, t_LimitLeft.position.y, t_LimitLeft.position.z);
	    t_LimitRight.position = new Vector3(newMaxPointFromScreen.x, t_LimitRight.position.y, t_LimitRight.position.z);
		//////////////////////////
		GaugesGenerator();
		ResizeGame();
		if(SaveVar.Instance != null){
			// Levels in the base chapters get one second per pipe. Beyond that the time shrinks
			// with progress. E.g. 5×6 pipes, ChaptersPerMode 5, AdditionalChaptersPerMode 5, level
			// 150: 30 / ((150 - 100) / 100 + 1) = 30 / 1.5 = 20 seconds.
			if(SaveVar.Instance.currentLevelName <= SaveVar.Instance.ChaptersPerMode*20){
				maxTime_Timer = (SaveVar.Instance.xPipes * SaveVar.Instance.yPipes / 1f);

			}else{

				maxTime_Timer = ((SaveVar.Instance.xPipes * SaveVar.Instance.yPipes) / ((SaveVar.Instance.currentLevelName-(SaveVar.Instance.ChaptersPerMode*20f))/((SaveVar.Instance.AdditionalChaptersPerMode*20))+1f) );
			}
		}else{
			// Without SaveVar, the grid size comes from LevelGenerator directly.
			maxTime_Timer = (LevelGenerator.Instance.x_pipes * LevelGenerator.Instance.y_pipes / 1f);
		}
		
		LevelGenerator.Instance.InitCoord();
		for(int i = 0; i < s_creatures.Length; i++){
			s_creatures[i].Init();
		}

		if(LevelGenerator.Instance.isArcadeMode){
			t_stockPipeCopies.gameObject.SetActive(true);
		}
	}

	/// <summary>
	/// Scales pipes and gauges so xPipes cells fill the width between the limits, then shrinks
	/// further if the gauge is taller than the vertical limits allow. Nothing is resized when
	/// SaveVar is missing or xPipes is 0, which also avoids dividing by zero; the bubble is shown
	/// either way.
	/// </summary>
	void ResizeGame(){
		if(SaveVar.Instance != null && SaveVar.Instance.xPipes != 0){
			float spaceTop;
			// When PluginScript reports pub, the board is shifted down half a unit.
			if(PluginScript.Instance != null && PluginScript.Instance.pub){
				spaceTop = -0.5f;
			}else{
				spaceTop = 0f;
			}
			float distanceMax, distanceMin, scaleFactor;
			float largeurGauge, hauteurGauge;
			distanceMax = Vector3.Distance(new Vector3(t_LimitRight.position.x, 0, 0), new Vector3(t_LimitLeft.position.x, 0, 0));
			Debug.Log("distance : " + distanceMax + " / x pipes : " + SaveVar.Instance.xPipes);
			// Cell size in world units; e.g. a distance of 6 between the limits with 5 pipes gives
			// a scale of 1.2.
			scaleFactor = distanceMax / SaveVar.Instance.xPipes;
			Debug.Log("newScale : " + scaleFactor);
			s_leftGauge.transform.localScale = s_rightGauge.transform.localScale = bubbleLeft.localScale = new Vector3(scaleFactor, scaleFactor, scaleFactor);

			largeurGauge = SaveVar.Instance.xPipes * scaleFactor;

			distanceMin = Vector3.Distance(new Vector3(0f, t_LimitDown.position.y, 0), new Vector3(0f, t_LimitUp.position.y, 0));
			// Usable gauge height: top-to-bottom span minus the distance from the first selected
			// segment to the bottom.
			hauteurGauge = Vector3.Distance(new Vector3(0f, s_leftGauge.t_topGauge.position.y, 0), new Vector3(0f, s_leftGauge.t_botGauge.position.y, 0)) - Vector3.Distance(new Vector3(0f, s_leftGauge.l_allGaugeSelected[0].transform.position.y, 0), new Vector3(0f, s_leftGauge.t_botGauge.position.y, 0));

			// Too tall: the scale is reduced by distanceMin / hauteurGauge, and the side limits
			// are moved to half the grid width either side of x = 0 so the narrower board stays
			// centred.
			if(hauteurGauge > distanceMin){ 
				scaleFactor = s_leftGauge.transform.localScale.x*(distanceMin/hauteurGauge);
				s_leftGauge.transform.localScale = s_rightGauge.transform.localScale = bubbleLeft.localScale = new Vector3(scaleFactor, scaleFactor, scaleFactor);
				t_LimitLeft.position = new Vector3(-(scaleFactor * (SaveVar.Instance.xPipes/2f)), t_LimitLeft.position.y, t_LimitLeft.position.z);
				t_LimitRight.position = new Vector3(scaleFactor * (SaveVar.Instance.xPipes/2f), t_LimitRight.position.y, t_LimitRight.position.z);
			}

			Debug.Log(("newScale : " + scaleFactor));
			Debug.Log(("Scale : " + (scaleFactor / t_PipesHolder.root.localScale.x)));
			// Divided by the root's scale so that the pipes' world size equals scaleFactor
			// whatever scale the root carries; the copy stock and the LevelGenerator stock use the
			// same scale so falling and spawned pipes match.
			t_PipesHolder.localScale = t_stockPipeCopies.localScale = LevelGenerator.Instance.t_stock.localScale = new Vector3(scaleFactor, scaleFactor, scaleFactor)/t_PipesHolder.root.localScale.x;
		
			Debug.Log("real scale : " + t_PipesHolder.localScale.x);
			// The grid starts half a cell right of the left gauge and is centred vertically around
			// y = 0.5; the gauges sit at the grid's top and bottom edges with the same offsets.
			t_PipesHolder.position = new Vector3( (s_leftGauge.transform.position.x + scaleFactor/2f), (SaveVar.Instance.yPipes/2f)*(-scaleFactor) + 0.5f + scaleFactor/2f + spaceTop, 0);
			s_rightGauge.transform.localPosition = new Vector3(0, (SaveVar.Instance.yPipes/2f)*(-scaleFactor) + 0.5f + spaceTop, 0);
			s_leftGauge.transform.localPosition = new Vector3(0, (SaveVar.Instance.yPipes/2f)*scaleFactor + 0.5f + spaceTop, 0);

			bubbleLeft.transform.position = s_leftGauge.transform.position;

		}
		bubbleLeft.gameObject.SetActive(true);
	}

	/// <summary>
	/// The right gauge is generated first; both must exist before ResizeGame measures the left one.
	/// </summary>
	void GaugesGenerator(){
		s_rightGauge.GaugeGenerator();
		s_leftGauge.GaugeGenerator();

	}

	void Start(){

	}

	/// <summary>
	/// Input and timers run only while the loading background is fully transparent, so nothing
	/// reacts during loading screens.
	/// </summary>
	void Update(){
		if(s_pausePanel.BGloading.GetComponent<UIPanel>().alpha == 0){
			
			// Escape closes the ad popup if shown. Otherwise, while paused it calls NextLevel,
			// whose paused branch resumes play. On an end panel it goes to the menu after a game
			// over or continues after a win. During play it opens the pause panel.
			if(Input.GetKeyDown(KeyCode.Escape)){
				if(s_pausePanel.isShowUnityAds){
					s_pausePanel.panelUnityAds.GetComponent<PopupUnityAds>().ClickNo();
				}else{
					if(b_isPause || b_isEnd){
						if(b_isPause){
							NextLevel();							
						}else{
							if(s_pausePanel.isGameOver){
								Application.LoadLevel("Menu");
							}
							if(s_pausePanel.isGoodJob){
								NextLevel();
							}
						}
					}else{
						Show_Pause();
					}
				}
				
			}

			// Hard mode: stars drop at one third, two thirds and all of maxTime_Timer. E.g. with
			// 30 seconds, stars fall to 2 at 10 s, to 1 at 20 s, and to 0 at 30 s, which loses the
			// level. The i_maxStars checks let each step run only once.
			if(LevelGenerator.Instance.isHardMode && f_timer < maxTime_Timer && !b_isEnd && !b_isPause){
				f_timer += Time.deltaTime;
				if(f_timer >= maxTime_Timer/3f && f_timer < maxTime_Timer * (2f/3f) && i_maxStars != 2){
					i_maxStars = 2;
					// Each step needs creaturesDispo to be at least 1 so the decremented value is
					// a valid index into l_allFatPipes.
					creaturesDispo--;
					l_allFatPipes[creaturesDispo].transform.parent.GetComponent<PipeScript>().b_containCreature = false;
					s_UIManager.checkStars_IG(i_maxStars);
				}
				if(f_timer >= maxTime_Timer * (2f/3f) && f_timer < maxTime_Timer && i_maxStars != 1){
					i_maxStars = 1;
					creaturesDispo--;
					l_allFatPipes[creaturesDispo].transform.parent.GetComponent<PipeScript>().b_containCreature = false;
					s_UIManager.checkStars_IG(i_maxStars);
				}
				if(f_timer >= maxTime_Timer && i_maxStars != 0){
					i_maxStars = 0;
					creaturesDispo--;
					l_allFatPipes[creaturesDispo].transform.parent.GetComponent<PipeScript>().b_containCreature = false;
					characterSpine.Loose();
					AS_ambiance.Stop();
					if(SaveVar.Instance.prefSounds.val){
						SoundEventManager.I.Play(refTimerEnd, 0f);
					}
					// The game-over path sets b_isEnd immediately, which stops this timer before
					// the delay elapses.
					StartCoroutine(End_DelayGO(1.75f));
					s_UIManager.checkStars_IG(i_maxStars);
				}
			}
			// Arcade: the timer only counts up here; ARCADE_GoDestroy gives time back. Reaching
			// the limit blows up the board and ends the run after 1.75 seconds.
			if(LevelGenerator.Instance.isArcadeMode && f_timer < maxTime_Timer && !b_isEnd && !b_isPause){
				f_timer += Time.deltaTime;
				if(f_timer >= maxTime_Timer){
					AS_ambiance.Stop();
					characterSpine.Explode();
					ExplosePipes();
					StartCoroutine(End_DelayGO(1.75f));
				}
			}
		}

	}

    /// <summary>
    /// Traces water from s_startPipe. Each step adds every linked, unchecked neighbour on layer 8
    /// to l_allConnected. It follows the first one and pushes a second and third onto
    /// l_forgetPipeDet for later, and records go_parent for each. The walk is capped at one step
    /// per pipe in the grid. Once the pass is complete, pending branches go to Check_ForgetPipes;
    /// with none, SetImage applies the result.
    /// </summary>
    public void Check_ConnectToValve(){
		if(l_allConnected == null){
			l_allConnected = new List<PipeScript>();
		}
		if(l_forgetPipeDet == null){
			l_forgetPipeDet = new List<PipeScript>();
		}

		bool isTheLast = false;
		// A start pipe not attached to its gauge connects nothing; SetImage then only clears the
		// connected state of every pipe.
		if(s_startPipe.b_isConnectToStart){
			l_allConnected.Add(s_startPipe);
			PipeScript s_lastPipe = s_startPipe;
			PipeScript s_lastvoisin = null;
			int controlThis = 0;
			for(int j = 0; j < LevelGenerator.Instance.l_allPipes.Count; j++){
				if(s_lastPipe != null){
					controlThis = 0;
					for(int i = 0; i < s_lastPipe.go_voisins.Count; i++){
						if(s_lastPipe.go_voisins[i] != null && s_lastPipe.go_voisins[i].gameObject.layer == 8){
							// b_isChecked marks pipes already walked this trace, so loops in the
							// pipe network are not followed forever; SetImage clears it on every
							// pipe afterwards.
							if(s_lastPipe.b_isLinked[i] && s_lastPipe.go_voisins[i].GetComponent<PipeScript>().b_isChecked == false){
								l_allConnected.Add(s_lastPipe.go_voisins[i].GetComponent<PipeScript>());
								controlThis++;
								if(controlThis == 1){
									s_lastvoisin = s_lastPipe.go_voisins[i].GetComponent<PipeScript>();
									s_lastvoisin.go_parent = s_lastPipe.gameObject;

								}
								// Branch pipes are pushed only if they differ from the last one
								// (or last two for a third branch) already on the stack, which
								// keeps a pipe reached twice in a row from being queued twice.
								if(controlThis == 2){
									if(l_forgetPipeDet.Count > 0){
										if(l_forgetPipeDet[l_forgetPipeDet.Count-1] != s_lastPipe.go_voisins[i].GetComponent<PipeScript>()){
											l_forgetPipeDet.Add(s_lastPipe.go_voisins[i].GetComponent<PipeScript>());
											s_lastPipe.go_voisins[i].GetComponent<PipeScript>().go_parent = s_lastPipe.gameObject;
										}
									}else if(l_forgetPipeDet.Count == 0){
										l_forgetPipeDet.Add(s_lastPipe.go_voisins[i].GetComponent<PipeScript>());
										s_lastPipe.go_voisins[i].GetComponent<PipeScript>().go_parent = s_lastPipe.gameObject;
									}
								}
								if(controlThis == 3){
									if(l_forgetPipeDet.Count > 1){
										if(l_forgetPipeDet[l_forgetPipeDet.Count-1] != s_lastPipe.go_voisins[i].GetComponent<PipeScript>() && l_forgetPipeDet[l_forgetPipeDet.Count-2] != s_lastPipe.go_voisins[i].GetComponent<PipeScript>()){
											l_forgetPipeDet.Add(s_lastPipe.go_voisins[i].GetComponent<PipeScript>());
											s_lastPipe.go_voisins[i].GetComponent<PipeScript>().go_parent = s_lastPipe.gameObject;
										}
									}else if(l_forgetPipeDet.Count == 1){
										if(l_forgetPipeDet[l_forgetPipeDet.Count-1] != s_lastPipe.go_voisins[i].GetComponent<PipeScript>()){
											l_forgetPipeDet.Add(s_lastPipe.go_voisins[i].GetComponent<PipeScript>());
											s_lastPipe.go_voisins[i].GetComponent<PipeScript>().go_parent = s_lastPipe.gameObject;
										}
									}else if(l_forgetPipeDet.Count == 0){
										l_forgetPipeDet.Add(s_lastPipe.go_voisins[i].GetComponent<PipeScript>());
										s_lastPipe.go_voisins[i].GetComponent<PipeScript>().go_parent = s_lastPipe.gameObject;
									}
								}

							}
						}
					}
					s_lastPipe.b_isChecked = true;
					s_lastPipe = s_lastvoisin;
				}
				// Set once the loop reaches its final index, meaning the whole capped walk has
				// run; with a start connection and at least one pipe this is always true.
				if(j == LevelGenerator.Instance.l_allPipes.Count-1){
					isTheLast = true;
				}

			}
		}else{
			SetImage();
		}
		if(l_forgetPipeDet.Count == 0 && isTheLast){
			SetImage();
		}else if(l_forgetPipeDet.Count > 0 && isTheLast){
			Check_ForgetPipes();

		}
	
	}

    /// <summary>
    /// Arcade version of the trace, run once per start pipe. Before each start, the canPass flags
    /// and l_allConnected from the previous start are cleared, so each start is judged on its own
    /// path. Once b_isEnd is set by an earlier start, the remaining ones skip the walk and only
    /// refresh SetImage_ARCADE.
    /// </summary>
    public void Check_ConnectToValve_ARCADE(){
		if(l_allConnected == null){
			l_allConnected = new List<PipeScript>();
		}
		if(l_forgetPipeDet == null){
			l_forgetPipeDet = new List<PipeScript>();
		}

		bool isTheLast = false;
		

		// The walk below matches Check_ConnectToValve step for step; only the finishing call
		// differs.
		for(int k = 0; k < l_startPipe.Count; k++){
			for(int i = 0; i < l_allConnected.Count; i++){
				if(l_allConnected[i].canPass){
					l_allConnected[i].canPass = false;
				}
			}
			l_allConnected.Clear();

			if(l_startPipe[k].b_isConnectToStart){
				if(!b_isEnd){
					l_allConnected.Add(l_startPipe[k]);
					PipeScript s_lastPipe = l_startPipe[k];
					PipeScript s_lastvoisin = null;
					int controlThis = 0;
					for(int j = 0; j < LevelGenerator.Instance.l_allPipes.Count; j++){
						if(s_lastPipe != null){
							controlThis = 0;
							for(int i = 0; i < s_lastPipe.go_voisins.Count; i++){
								if(s_lastPipe.go_voisins[i] != null && s_lastPipe.go_voisins[i].gameObject.layer == 8){
									if(s_lastPipe.b_isLinked[i] && s_lastPipe.go_voisins[i].GetComponent<PipeScript>().b_isChecked == false){
										l_allConnected.Add(s_lastPipe.go_voisins[i].GetComponent<PipeScript>());
										controlThis++;
										if(controlThis == 1){
											s_lastvoisin = s_lastPipe.go_voisins[i].GetComponent<PipeScript>();
											s_lastvoisin.go_parent = s_lastPipe.gameObject;
										}
										if(controlThis == 2){
											if(l_forgetPipeDet.Count > 0){
												if(l_forgetPipeDet[l_forgetPipeDet.Count-1] != s_lastPipe.go_voisins[i].GetComponent<PipeScript>()){
													l_forgetPipeDet.Add(s_lastPipe.go_voisins[i].GetComponent<PipeScript>());
													s_lastPipe.go_voisins[i].GetComponent<PipeScript>().go_parent = s_lastPipe.gameObject;
												}
											}else if(l_forgetPipeDet.Count == 0){
												l_forgetPipeDet.Add(s_lastPipe.go_voisins[i].GetComponent<PipeScript>());
												s_lastPipe.go_voisins[i].GetComponent<PipeScript>().go_parent = s_lastPipe.gameObject;
											}
										}
										if(controlThis == 3){
											if(l_forgetPipeDet.Count > 1){
												if(l_forgetPipeDet[l_forgetPipeDet.Count-1] != s_lastPipe.go_voisins[i].GetComponent<PipeScript>() && l_forgetPipeDet[l_forgetPipeDet.Count-2] != s_lastPipe.go_voisins[i].GetComponent<PipeScript>()){
													l_forgetPipeDet.Add(s_lastPipe.go_voisins[i].GetComponent<PipeScript>());
													s_lastPipe.go_voisins[i].GetComponent<PipeScript>().go_parent = s_lastPipe.gameObject;
												}
											}else if(l_forgetPipeDet.Count == 1){
												if(l_forgetPipeDet[l_forgetPipeDet.Count-1] != s_lastPipe.go_voisins[i].GetComponent<PipeScript>()){
													l_forgetPipeDet.Add(s_lastPipe.go_voisins[i].GetComponent<PipeScript>());
													s_lastPipe.go_voisins[i].GetComponent<PipeScript>().go_parent = s_lastPipe.gameObject;
												}
											}else if(l_forgetPipeDet.Count == 0){
												l_forgetPipeDet.Add(s_lastPipe.go_voisins[i].GetComponent<PipeScript>());
												s_lastPipe.go_voisins[i].GetComponent<PipeScript>().go_parent = s_lastPipe.gameObject;
											}
										} 
									}
								}
							}
							s_lastPipe.b_isChecked = true;
							s_lastPipe = s_lastvoisin;
						}
						if(j == LevelGenerator.Instance.l_allPipes.Count-1){
							isTheLast = true;
						}
					}
				}else{
					SetImage_ARCADE();
				}	
				
				if(l_forgetPipeDet.Count == 0 && isTheLast){
					SetImage_ARCADE();
				}else if(l_forgetPipeDet.Count > 0 && isTheLast){
					Check_ForgetPipes();
				}
			}
		
		}
	}


	/// <summary>
	/// Pops the newest pending branch and walks from it the same way as the main trace, pushing
	/// further branches without the duplicate check. It calls itself until the stack is empty, then
	/// applies the result with the mode's SetImage. Each recursion level handles one branch, so
	/// depth grows with the number of branches.
	/// </summary>
	void Check_ForgetPipes(){
		PipeScript s_lastPipe = l_forgetPipeDet[l_forgetPipeDet.Count-1];
		int controlThis = 0;
		l_forgetPipeDet.RemoveAt(l_forgetPipeDet.Count-1);
		for(int j = 0; j < LevelGenerator.Instance.l_allPipes.Count; j++){
			// Declared inside the loop so a dead end sets s_lastPipe to null, and the remaining
			// iterations do nothing.
			PipeScript s_lastvoisin = null;
			if(s_lastPipe != null){
				controlThis = 0;
				for(int i = 0; i < s_lastPipe.go_voisins.Count; i++){
					if(s_lastPipe.go_voisins[i] != null && s_lastPipe.go_voisins[i].gameObject.layer == 8){
						if(s_lastPipe.b_isLinked[i] && s_lastPipe.go_voisins[i].GetComponent<PipeScript>().b_isChecked == false){
							l_allConnected.Add(s_lastPipe.go_voisins[i].GetComponent<PipeScript>());
							controlThis++;
							if(controlThis == 1){
								s_lastvoisin = s_lastPipe.go_voisins[i].GetComponent<PipeScript>();
								s_lastvoisin.go_parent = s_lastPipe.gameObject;

							}
							if(controlThis == 2){
								l_forgetPipeDet.Add(s_lastPipe.go_voisins[i].GetComponent<PipeScript>());
								s_lastPipe.go_voisins[i].GetComponent<PipeScript>().go_parent = s_lastPipe.gameObject;
							}
							if(controlThis == 3){
								l_forgetPipeDet.Add(s_lastPipe.go_voisins[i].GetComponent<PipeScript>());
								s_lastPipe.go_voisins[i].GetComponent<PipeScript>().go_parent = s_lastPipe.gameObject;
							}
						}
					}
				}
				s_lastPipe.b_isChecked = true;
				s_lastPipe = s_lastvoisin;
			}
		}
		if(l_forgetPipeDet.Count == 0){
			if(!LevelGenerator.Instance.isArcadeMode){				
				SetImage();
			}else{
				SetImage_ARCADE();
			}
		}else{
			Check_ForgetPipes();
		}
	}

	/// <summary>
	/// Applies a normal or hard trace. Pipes in l_allConnected become connected and the others are
	/// cleared. If the end pipe is in the list and b_isConnectToEnd is set, the level ends: linked
	/// pipes get water, creatures on the path are counted, and the start gauge drains. Every pipe's
	/// b_isChecked is reset for the next trace.
	/// </summary>
	void SetImage(){

		for(int i = 0; i < LevelGenerator.Instance.l_allPipes.Count; i++){
			bool check = false;
			for(int j = 0; j < l_allConnected.Count; j++){
				// Linear search per pipe, so this pass costs grid size times path length.
				if(LevelGenerator.Instance.l_allPipes[i] == l_allConnected[j].gameObject){
					check = true;
				}
			}
			if(check){
				if(LevelGenerator.Instance.l_allPipes[i].GetComponent<PipeScript>() == s_endPipe || LevelGenerator.Instance.l_allPipes[i].GetComponent<PipeScript>().b_isConnected == false){
					LevelGenerator.Instance.l_allPipes[i].GetComponent<PipeScript>().b_isConnected = true;
					if(LevelGenerator.Instance.l_allPipes[i].GetComponent<PipeScript>() == s_endPipe && LevelGenerator.Instance.l_allPipes[i].GetComponent<PipeScript>().b_isConnectToEnd){
						for(int j = 0; j < l_allConnected.Count; j++){
								// Only pipes with b_isEBT take part in the water flow; the start
								// pipe starts flowing itself, while the others are only enabled to
								// receive it, counting once any that hold a creature.
								if(l_allConnected[j].b_isEBT){
									if(l_allConnected[j].b_isConnectToStart){
										end_NumberPipeInstant ++;
										l_allConnected[j].GoWater();
									}else if(!l_allConnected[j].b_canWater){
										if(l_allConnected[j].b_containCreature){
											i_creaturesNumber++;
										}
										end_NumberPipeInstant ++;
										l_allConnected[j].b_canWater = true;
									}
								}
						}
						if(SaveVar.Instance.prefSounds.val){
							sfxWater_Play();
						}
						b_isEnd = true;
						if(s_leftGauge.b_isStartGauge){
							// currentGauge -1 is passed to Vidage for whichever gauge is the start
							// gauge.
							s_leftGauge.currentGauge = -1;
							s_leftGauge.Vidage(s_leftGauge.currentGauge);
						}
						if(s_rightGauge.b_isStartGauge){
							s_rightGauge.currentGauge = -1;
							s_rightGauge.Vidage(s_rightGauge.currentGauge);
						}
						bubbleLeft.gameObject.SetActive(false);
					}
				}
			}else if(!check && LevelGenerator.Instance.l_allPipes[i].GetComponent<PipeScript>().b_isConnected){
					LevelGenerator.Instance.l_allPipes[i].GetComponent<PipeScript>().b_isConnected = false;
			}
			LevelGenerator.Instance.l_allPipes[i].GetComponent<PipeScript>().b_isChecked = false;
		}

		// The path is kept after a win, and cleared otherwise so the next trace starts empty.
		if(!b_isEnd){
			l_allConnected.Clear();
		}
		if(b_isFirstLaunch){
			s_pausePanel.EndLoading();
			if(SaveVar.Instance != null){
				// prefTuto holds one T/F character per tutorial; index 1 is the creatures tutorial
				// on normal level 2, and index 2 the timer tutorial on hard level 1. Both are
				// shown on the first pass and cleared in Show_GoodJob.
				if(SaveVar.Instance.prefTuto.val.Substring(1,1) == "T" && SaveVar.Instance.currentLevelName == 2 && SaveVar.Instance.isNormalMode){
					Instance.s_pausePanel.panelTuto.GetComponent<TutoPanel>().type = TutoPanel.parametters.CH_Creatures;
					Instance.s_pausePanel.panelTuto.GetComponent<TutoPanel>().TutoParametters();
				}
				if(SaveVar.Instance.prefTuto.val.Substring(2,1) == "T" && SaveVar.Instance.currentLevelName == 1 && SaveVar.Instance.isHardMode){
					Instance.s_pausePanel.panelTuto.GetComponent<TutoPanel>().type = TutoPanel.parametters.CH_Timer;
					Instance.s_pausePanel.panelTuto.GetComponent<TutoPanel>().TutoParametters();
				}
			}
			b_isFirstLaunch = false;
		}

	}

	/// <summary>
	/// Arcade version of SetImage. It first counts bonuses on the traced path, then decides which
	/// pipes let water through. A blocked pipe passes only if a hammer is on the path. The round
	/// ends only if a traced end pipe ends up with canPass set.
	/// </summary>
	void SetImage_ARCADE(){
		
		for(int i = 0; i < l_allConnected.Count; i++){
			if(l_allConnected[i].bonusID == 0){
				bool notTheSame = true;
				for(int j = 0; j < l_allBonusX2.Count; j++){
					if(l_allConnected[i] == l_allBonusX2[j]){
						notTheSame = false;
					}
				}
				if(notTheSame){
					l_allBonusX2.Add(l_allConnected[i]);
					// Multiplier grows 1 → 2 → 4 → 6 for one, two and three distinct x2 pipes on
					// the path.
					if(coefMultiplocator_score == 1){
						coefMultiplocator_score = 2;
					}else{
						coefMultiplocator_score += 2;
					}
				}
			}else if(l_allConnected[i].bonusID == 1){
				takeTimer = true;
			}else if(l_allConnected[i].bonusID == 2){
				takeHammer = true;
			}
		}

		
		for(int i = 0; i < LevelGenerator.Instance.l_allPipes.Count; i++){
			bool check = false;
			for(int j = 0; j < l_allConnected.Count; j++){
				if(LevelGenerator.Instance.l_allPipes[i] == l_allConnected[j].gameObject){
					check = true;
				}
			}
			if(check){
				for(int j = 0; j < l_endPipe.Count; j++){
					if(LevelGenerator.Instance.l_allPipes[i].GetComponent<PipeScript>() == l_endPipe[j] || LevelGenerator.Instance.l_allPipes[i].GetComponent<PipeScript>().b_isConnected == false){
						LevelGenerator.Instance.l_allPipes[i].GetComponent<PipeScript>().b_isConnected = true;
						if(LevelGenerator.Instance.l_allPipes[i].GetComponent<PipeScript>() == l_endPipe[j] && LevelGenerator.Instance.l_allPipes[i].GetComponent<PipeScript>().b_isConnectToEnd){
							for(int k = 0; k < l_allConnected.Count; k++){
									if(l_allConnected[k].b_isEBT){
										// The first entry is the start pipe: it passes if at least
										// one of its linked sides has no neighbour (its open
										// side), unless it is blocked without a hammer.
										if(l_allConnected[k].b_isConnectToStart && k == 0){
											if(!l_allConnected[k].isBlockedPipe || takeHammer){
												if(l_allConnected[k].go_voisins[0] == null && l_allConnected[k].b_isLinked[0]){
													l_allConnected[k].canPass = true;
												}
												if(l_allConnected[k].go_voisins[1] == null && l_allConnected[k].b_isLinked[1]){
													l_allConnected[k].canPass = true;
												}
												if(l_allConnected[k].go_voisins[2] == null && l_allConnected[k].b_isLinked[2]){
													l_allConnected[k].canPass = true;
												}
												if(l_allConnected[k].go_voisins[3] == null && l_allConnected[k].b_isLinked[3]){
													l_allConnected[k].canPass = true;
												}
											}
										}else{
											// Other pipes pass when their go_parent passes and
											// lists this pipe among its four neighbours. A pipe is
											// added to l_allConnected while its parent is visited,
											// after the parent itself was added, so the parent's
											// canPass is already settled in this single pass.
											if(!l_allConnected[k].isBlockedPipe || takeHammer){
												if(l_allConnected[k].go_parent.GetComponent<PipeScript>().go_voisins[0] == l_allConnected[k].gameObject && l_allConnected[k].go_parent.GetComponent<PipeScript>().canPass){
													l_allConnected[k].canPass = true;
												}
												if(l_allConnected[k].go_parent.GetComponent<PipeScript>().go_voisins[1] == l_allConnected[k].gameObject && l_allConnected[k].go_parent.GetComponent<PipeScript>().canPass){
													l_allConnected[k].canPass = true;
												}
												if(l_allConnected[k].go_parent.GetComponent<PipeScript>().go_voisins[2] == l_allConnected[k].gameObject && l_allConnected[k].go_parent.GetComponent<PipeScript>().canPass){
													l_allConnected[k].canPass = true;
												} 
												if(l_allConnected[k].go_parent.GetComponent<PipeScript>().go_voisins[3] == l_allConnected[k].gameObject && l_allConnected[k].go_parent.GetComponent<PipeScript>().canPass){
													l_allConnected[k].canPass = true;
												}
											}
										}
									}
							}
							
							// Only when the end pipe itself passes does the round end; the
							// multiplier found on this path is locked into
							// currentCoefMultiplicator.
							if(l_endPipe[j].canPass){
								currentCoefMultiplicator = coefMultiplocator_score;
								b_isEnd = true;
								
								if(SaveVar.Instance.prefSounds.val){
									sfxWater_Play();
								}

								for(int k = 0; k < l_allConnected.Count; k++){
									if(l_allConnected[k].b_isConnectToStart && k == 0){
										if(l_allConnected[k].canPass){
											end_NumberPipeInstant ++;
											l_allConnected[k].GoWater();
										}
									}else{
										// Water goes only to pipes that let it through; a blocked
										// pipe without a hammer stops the flow at that point.
										if(!l_allConnected[k].b_canWater && l_allConnected[k].canPass){
											if(l_allConnected[k].b_containCreature){
												i_creaturesNumber++;
											}
											end_NumberPipeInstant ++;
											l_allConnected[k].b_canWater = true;
										}
									}
								}
							}
							
						}
					}
				}
			}else if(!check && LevelGenerator.Instance.l_allPipes[i].GetComponent<PipeScript>().b_isConnected){
					LevelGenerator.Instance.l_allPipes[i].GetComponent<PipeScript>().b_isConnected = false;
			}
			LevelGenerator.Instance.l_allPipes[i].GetComponent<PipeScript>().b_isChecked = false;
		}
		
		// Cleared on every call, so duplicate detection only spans a single pass.
		l_allBonusX2.Clear();
		
		// No finished round: flags, path and collected bonuses are dropped so the next trace
		// starts from a clean state.
		if(!b_isEnd){
			for(int i = 0; i < l_allConnected.Count; i++){
				if(l_allConnected[i].canPass){
					l_allConnected[i].canPass = false;
				}
			}
			l_allConnected.Clear();
			coefMultiplocator_score = 1;
			takeHammer = false;
			takeTimer = false;
		}

		if(b_isFirstLaunch){
			if(canShow_LoadPanel){
				s_pausePanel.EndLoading();
			}else{
				canShow_LoadPanel = true;
			}
			b_isFirstLaunch = false;
		}
	}
	
	/// <summary>
	/// Shows the win panel and writes progress into SaveVar. It records the star count, moves the
	/// last-chapter marker, unlocks the next level, checks chapter crowns, and clears the tutorial
	/// flags of the first levels. prefLevelsStats entries are 5-character T/F strings; crowns need
	/// "FTTTT".
	/// </summary>
	void Show_GoodJob(){
		go_buttonPause.SetActive(false);
		s_pausePanel.GoodJob();
		s_pausePanel.PanelMove();
		s_pausePanel.i_creaturesNumber = i_creaturesNumber;
		s_pausePanel.i_startsNumber = i_creaturesNumber;
		s_pausePanel.Check_Creatures();
		string firstPart = null;
		string secondPart = null;
		switch (i_creaturesNumber)
		{
			// Each case sets only the character at index stars + 1 to T; e.g. "FFFFF" with 2
			// creatures becomes "FFF" + "T" + "F" = "FFFTF".
			case 0:
				firstPart = SaveVar.Instance.prefLevelsStats[SaveVar.Instance.currentLevel].Substring(0,1);
				secondPart = SaveVar.Instance.prefLevelsStats[SaveVar.Instance.currentLevel].Substring(2,3);
				SaveVar.Instance.prefLevelsStats[SaveVar.Instance.currentLevel] = firstPart + "T" + secondPart;
				break;
			case 1:
				firstPart = SaveVar.Instance.prefLevelsStats[SaveVar.Instance.currentLevel].Substring(0,2);
				secondPart = SaveVar.Instance.prefLevelsStats[SaveVar.Instance.currentLevel].Substring(3,2);
				SaveVar.Instance.prefLevelsStats[SaveVar.Instance.currentLevel] = firstPart + "T" + secondPart;
				break;
			case 2:
				firstPart = SaveVar.Instance.prefLevelsStats[SaveVar.Instance.currentLevel].Substring(0,3);
				secondPart = SaveVar.Instance.prefLevelsStats[SaveVar.Instance.currentLevel].Substring(4,1);
				SaveVar.Instance.prefLevelsStats[SaveVar.Instance.currentLevel] = firstPart + "T" + secondPart;
				break;
			case 3:
				firstPart = SaveVar.Instance.prefLevelsStats[SaveVar.Instance.currentLevel].Substring(0,4);
				SaveVar.Instance.prefLevelsStats[SaveVar.Instance.currentLevel] = firstPart + "T";
				break;
		}

		if(SaveVar.Instance.isNormalMode){
			int chapter = 0;
			if(SaveVar.Instance.currentLevelName % 20 != 0){
				chapter = (SaveVar.Instance.currentLevelName/20)+1;
			}else{
				chapter = SaveVar.Instance.currentLevelName/20;
			}
			
			// Stores the current chapter, or the next one when level + 1 is a multiple of 20, as
			// long as level + 1 stays within all chapters of the mode. Hard mode uses twice that
			// bound.
			if((SaveVar.Instance.currentLevelName+1) % 20 != 0 && SaveVar.Instance.currentLevelName+1 <= (SaveVar.Instance.ChaptersPerMode + SaveVar.Instance.AdditionalChaptersPerMode)*20){
				SaveVar.Instance.prefLastChapterN.val = chapter;
			}else if((SaveVar.Instance.currentLevelName+1) % 20 == 0 && SaveVar.Instance.currentLevelName+1 <= (SaveVar.Instance.ChaptersPerMode + SaveVar.Instance.AdditionalChaptersPerMode)*20){
				SaveVar.Instance.prefLastChapterN.val = chapter+1;
			}
			PluginScript.Instance.track("goodjob/normal/" + chapter.ToString("D2") + "/" + (SaveVar.Instance.currentLevelName - (chapter - 1)*20).ToString("D2") + "/" + i_creaturesNumber.ToString("D2"));
		}else if(SaveVar.Instance.isHardMode){
			int chapter = 0;
			if(SaveVar.Instance.currentLevelName % 20 != 0){
				chapter = (SaveVar.Instance.currentLevelName/20)+1;
			}else{
				chapter = SaveVar.Instance.currentLevelName/20;
			}
			if((SaveVar.Instance.currentLevelName+1) % 20 != 0 && SaveVar.Instance.currentLevelName+1 <= (2)*((SaveVar.Instance.ChaptersPerMode + SaveVar.Instance.AdditionalChaptersPerMode)*20)){
				SaveVar.Instance.prefLastChapterH.val = chapter;
			}else if((SaveVar.Instance.currentLevelName+1) % 20 == 0 && SaveVar.Instance.currentLevelName+1 <= (2)*((SaveVar.Instance.ChaptersPerMode + SaveVar.Instance.AdditionalChaptersPerMode)*20)){
				SaveVar.Instance.prefLastChapterH.val = chapter+1;
			}
			PluginScript.Instance.track("goodjob/timeattack/" + chapter.ToString("D2") + "/" + (SaveVar.Instance.currentLevelName - (chapter - 1)*20).ToString("D2") + "/" + i_creaturesNumber.ToString("D2"));
		}
		// nextLevel is 0 after the last level (see NextLevel); otherwise a next entry starting
		// with T has that first character replaced with F.
		if(SaveVar.Instance.nextLevel != 0){
			if(SaveVar.Instance.prefLevelsStats[SaveVar.Instance.currentLevel+1].Substring(0,1) == "T"){
				string tmp = SaveVar.Instance.prefLevelsStats[SaveVar.Instance.currentLevel+1].Substring(1,4);
				SaveVar.Instance.prefLevelsStats[SaveVar.Instance.currentLevel+1] = "F" + tmp;
			}
		}
		// CHECK TROPHIES
		if(SaveVar.Instance.isNormalMode && SaveVar.Instance.prefLevelsStats[SaveVar.Instance.currentLevel] == "FTTTT"){
			int chapter = 0;
			int firstLevel = 0;
			int latestLevel = 0;
			if(SaveVar.Instance.currentLevelName % 20 != 0){
				chapter = (SaveVar.Instance.currentLevelName/20)+1;
			}else{
				chapter = SaveVar.Instance.currentLevelName/20;
			}
			// Base chapters live at indices 1 onward, so chapter 3 checks levels 41–60. Additional
			// normal chapters are offset by 2000, matching the index NextLevel builds.
			if(SaveVar.Instance.currentLevelName > SaveVar.Instance.ChaptersPerMode*20){
				firstLevel = ((chapter-1)*20)+2001;
				latestLevel = firstLevel + 19;
			}else{
				firstLevel = ((chapter-1)*20)+1;
				latestLevel = firstLevel + 19;
			}

			bool check = true;
			for(int j = firstLevel; j <= latestLevel; j++){
				if(SaveVar.Instance.prefLevelsStats[j]!= "FTTTT"){
					check = false;
				}
			}
			if(check){
				AchievementsManager.Instance.Show_Achievement(AchievementsManager.Achievement.A_CrownNormalPack);
			}
		}
		if(SaveVar.Instance.isHardMode && SaveVar.Instance.prefLevelsStats[SaveVar.Instance.currentLevel] == "FTTTT"){
			int chapter = 0;
			int firstLevel = 0;
			int latestLevel = 0;
			if(SaveVar.Instance.currentLevelName % 20 != 0){
				chapter = (SaveVar.Instance.currentLevelName/20)+1;
			}else{
				chapter = SaveVar.Instance.currentLevelName/20;
			}
			// Hard indices follow all base normal chapters (ChaptersPerMode × 20 later), and
			// additional hard chapters add 4000. E.g. ChaptersPerMode 5, chapter 2 checks 121–140.
			if(SaveVar.Instance.currentLevelName > SaveVar.Instance.ChaptersPerMode*20){
				firstLevel = ((chapter-1+SaveVar.Instance.ChaptersPerMode)*20)+4001;
				latestLevel = firstLevel + 19;
			}else{
				firstLevel = ((chapter-1+SaveVar.Instance.ChaptersPerMode)*20)+1;
				latestLevel = firstLevel + 19;
			}
			bool check = true;
			for(int j = firstLevel; j <= latestLevel; j++){
				if(SaveVar.Instance.prefLevelsStats[j]!= "FTTTT"){
					check = false;
				}
			}
			if(check){
				AchievementsManager.Instance.Show_Achievement(AchievementsManager.Achievement.A_CrownHardPack);
			}
		}
		// Clears the intro tutorial flag (index 0) after normal level 1; the next two blocks clear
		// the creature flag (index 1) after normal level 2 and the timer flag (index 2) after hard
		// level 1.
		if(SaveVar.Instance.prefTuto.val.Substring(0,1) == "T" && SaveVar.Instance.currentLevelName == 1 && SaveVar.Instance.isNormalMode){
			string tmp = SaveVar.Instance.prefTuto.val.Substring(1,3);
			SaveVar.Instance.prefTuto.val = "F" + tmp;
		}
		if(SaveVar.Instance.prefTuto.val.Substring(1,1) == "T" && SaveVar.Instance.currentLevelName == 2 && SaveVar.Instance.isNormalMode){
			string tmp2 = SaveVar.Instance.prefTuto.val.Substring(0,1);
			string tmp3 = SaveVar.Instance.prefTuto.val.Substring(2,2);
			SaveVar.Instance.prefTuto.val = tmp2 + "F" + tmp3;
		}
		if(SaveVar.Instance.prefTuto.val.Substring(2,1) == "T" && SaveVar.Instance.currentLevelName == 1 && SaveVar.Instance.isHardMode){
			string tmp2 = SaveVar.Instance.prefTuto.val.Substring(0,2);
			string tmp3 = SaveVar.Instance.prefTuto.val.Substring(3,1);
			SaveVar.Instance.prefTuto.val = tmp2 + "F" + tmp3;
		}
	}

    /// <summary>
    /// Delays the win panel, skipping it if another panel has been shown meanwhile.
    /// </summary>
    public IEnumerator End_DelayGJ(float delay)
    {
        yield return new WaitForSeconds(delay);
		if(!s_pausePanel.b_showPanel){
			Show_GoodJob();
		}
    }

	/// <summary>
	/// Game-over path. b_isEnd is set at once, so timers stop and pausing is refused during the
	/// delay. After the delay, hard and arcade runs are offered an ad-based second chance once, if
	/// Unity Ads has a video ready; otherwise the game-over panel opens.
	/// </summary>
	IEnumerator End_DelayGO(float delay)
    {
		if(!b_isEnd){
	         b_isEnd = true;			
		}

        yield return new WaitForSeconds(delay);
		if(!s_pausePanel.b_showPanel){
			if(UnityEngine.Advertisements.Advertisement.isReady()){
				if(SaveVar.Instance.isArcadeMode || SaveVar.Instance.isHardMode){
					if(!useUnityAds){
						Debug.Log("///WON unity ads ready ? " + UnityEngine.Advertisements.Advertisement.isReady());

						s_pausePanel.panelUnityAds.GetComponent<PopupUnityAds>().ShowUnityAds();
						PluginScript.Instance.track("unityads/videoready");
						// The popup takes over from here; the game-over panel is not shown on this
						// branch.
						yield break;
					}
					
				}
			}
			Debug.Log("///WON unity ads ready ? " + UnityEngine.Advertisements.Advertisement.isReady());
			if(!useUnityAds){
				PluginScript.Instance.track("unityads/novideo");
			}
			Show_GameOver();
		}
    }
	
	/// <summary>
	/// While paused this only resumes: it hides the ad banners, closes the panel, and restores
	/// timeScale. Otherwise it loads the next level, computing its index in prefLevelsStats from
	/// nextLevel plus the mode's offset. At the last level it sets nextLevel to 0 and loads
	/// nothing.
	/// </summary>
	public void NextLevel(){
		if(b_isPause){
			PluginScript.Instance.hidePub(0);
			PluginScript.Instance.hidePub(1);
			PluginScript.Instance.hidePub(2);
			go_buttonPause.SetActive(true);
			s_pausePanel.b_showPanel = false;
			s_pausePanel.PanelMove();
			Time.timeScale = 1.0f;
			b_isPause = false;
		}else{
			int chapter = 0;
			if(SaveVar.Instance.nextLevel % 20 != 0){
				chapter = (SaveVar.Instance.nextLevel/20)+1;
			}else{
				chapter = SaveVar.Instance.nextLevel/20;
			}
			// idChanger shifts hard levels past the base normal chapters, and controlChapter adds
			// 2000 for additional normal chapters or 4000 for additional hard ones. E.g.
			// ChaptersPerMode 5, hard, nextLevel 121: chapter 7 > 5, so currentLevel = 121 + 100 +
			// 4000 = 4221.
			int idChanger = 0;
			int controlChapter = 0;
			if(SaveVar.Instance.isNormalMode && !SaveVar.Instance.isHardMode){
				if(chapter <= SaveVar.Instance.ChaptersPerMode){
					idChanger = 0;
					controlChapter = 0;
				}else{
					idChanger = 0;
					controlChapter = 2000;
				}
			}else if(SaveVar.Instance.isHardMode && !SaveVar.Instance.isNormalMode){
				if(chapter <= SaveVar.Instance.ChaptersPerMode){
					idChanger = 1;
					controlChapter = 0;
				}else{
					idChanger = 1;
					controlChapter = 4000;
				}
			}
			if(SaveVar.Instance.isNormalMode){
				if(SaveVar.Instance.currentLevelName < (SaveVar.Instance.ChaptersPerMode + SaveVar.Instance.AdditionalChaptersPerMode)*20){
					SaveVar.Instance.currentLevel = SaveVar.Instance.nextLevel + (SaveVar.Instance.ChaptersPerMode*20)*idChanger + controlChapter;
					SaveVar.Instance.currentLevelName = SaveVar.Instance.nextLevel;
					SaveVar.Instance.nextLevel += 1;
					// Grid parameters are derived from the new level number before
					// LevelGenerator.Reset rebuilds the board.
					SaveVar.Instance.Change_NumberRotate(SaveVar.Instance.currentLevelName);
					SaveVar.Instance.Change_XPipes((SaveVar.Instance.currentLevelName/20)+1);
					SaveVar.Instance.Change_YPipes(SaveVar.Instance.currentLevelName);
					SaveVar.Instance.ChangeDeviations(SaveVar.Instance.currentLevelName);
					if(s_pausePanel.b_showPanel){
						go_buttonPause.SetActive(true);
						s_pausePanel.b_showPanel = false;
						s_pausePanel.PanelMove();
						Time.timeScale = 1.0f;
					}
					LevelGenerator.Instance.Reset();
				}else{
					SaveVar.Instance.nextLevel = 0;
				}
			}
			if(SaveVar.Instance.isHardMode){
				if(SaveVar.Instance.currentLevelName < (SaveVar.Instance.ChaptersPerMode + SaveVar.Instance.AdditionalChaptersPerMode)*20){
					Debug.Log("chapitre : " + chapter + "; level name : " + SaveVar.Instance.currentLevelName + "; level : " + SaveVar.Instance.currentLevel + "; next level : " + SaveVar.Instance.nextLevel);
					SaveVar.Instance.currentLevel = SaveVar.Instance.nextLevel + (SaveVar.Instance.ChaptersPerMode*20)*idChanger + controlChapter;
					SaveVar.Instance.currentLevelName = SaveVar.Instance.nextLevel;
					SaveVar.Instance.nextLevel += 1;
					SaveVar.Instance.Change_NumberRotate(SaveVar.Instance.currentLevelName);
					SaveVar.Instance.Change_XPipes((SaveVar.Instance.currentLevelName/20)+1);
					SaveVar.Instance.Change_YPipes(SaveVar.Instance.currentLevelName);
					SaveVar.Instance.ChangeDeviations(SaveVar.Instance.currentLevelName);	
					if(s_pausePanel.b_showPanel){
						go_buttonPause.SetActive(true);
						s_pausePanel.b_showPanel = false;
						s_pausePanel.PanelMove();
						Time.timeScale = 1.0f;
					}
					LevelGenerator.Instance.Reset();
				}else{
					SaveVar.Instance.nextLevel = 0;
				}
			}
		}
	}
	/// <summary>
	/// Restarts the current level. Outside arcade, b_isReplay is set on SaveVar before
	/// LevelGenerator.Reset, so the restart is flagged as a replay.
	/// </summary>
	public void Replay(){
		if(s_pausePanel.b_showPanel){
			go_buttonPause.SetActive(true);
			s_pausePanel.b_showPanel = false;
			s_pausePanel.PanelMove();
			Time.timeScale = 1.0f;
			b_isPause = false;
		}
		if(!LevelGenerator.Instance.isArcadeMode){
			SaveVar.Instance.b_isReplay = true;
		}
		LevelGenerator.Instance.Reset();

		if(b_isPause){
			go_buttonPause.SetActive(true);
			s_pausePanel.b_showPanel = false;
			s_pausePanel.PanelMove();
			Time.timeScale = 1.0f;
			b_isPause = false;
		}
	}

	public void Home(){
		Debug.Log("HOME");
	}

	/// <summary>
	/// Ignored once the level has ended, so the pause panel cannot cover an end panel.
	/// </summary>
	public void Show_Pause(){
		if(!b_isEnd){
			go_buttonPause.SetActive(false);
			s_pausePanel.Pause();
			s_pausePanel.PanelMove();
			b_isPause = true;
		}
	}

	/// <summary>
	/// Pauses automatically when the application goes to the background, unless the game is already
	/// paused or over.
	/// </summary>
	void OnApplicationPause(bool pauseStatus)
    {
		if(pauseStatus){
			if(!b_isEnd && !b_isPause){
				go_buttonPause.SetActive(false);
				s_pausePanel.Pause();
				s_pausePanel.PanelMove();
				b_isPause = true;
			}
		}
    }
	
	public void Show_GameOver(){
		go_buttonPause.SetActive(false);
		s_pausePanel.GameOver();
		s_pausePanel.PanelMove();
		
		// Lets the next game over offer the ad second chance again.
		useUnityAds = false;
	}

////ARCADE
	public void Arcade_SecondeChance(){
		if(particle_explosion.gameObject.activeSelf){
			particle_smoke.Stop();
			particle_smoke.gameObject.SetActive(false);
			particle_explosion.Stop();
			particle_explosion.gameObject.SetActive(false);

		}
		if(!s_leftGauge.t_botGauge.gameObject.activeSelf){
			s_leftGauge.t_botGauge.gameObject.SetActive(true);
		}
		if(!s_rightGauge.t_topGauge.gameObject.activeSelf){
			s_rightGauge.t_topGauge.gameObject.SetActive(true);
		}
		f_timer = 0;
		b_isEnd = false;
		characterSpine.ResetChar();
		ResetExplosion();
		AS_ambiance.Play();
        
	}

/////REPLAY
	public void Reset(){
		s_leftGauge.ClearAll();
		s_rightGauge.ClearAll();
		if(particle_explosion.gameObject.activeSelf){
			particle_smoke.Stop();
			particle_smoke.gameObject.SetActive(false);
			particle_explosion.Stop();
			particle_explosion.gameObject.SetActive(false);

		}
		if(!s_leftGauge.t_botGauge.gameObject.activeSelf){
			s_leftGauge.t_botGauge.gameObject.SetActive(true);
		}
		if(!s_rightGauge.t_topGauge.gameObject.activeSelf){
			s_rightGauge.t_topGauge.gameObject.SetActive(true);
		}

		s_startPipe = s_endPipe = null;
		l_allConnected.Clear();
		l_forgetPipeDet.Clear();
		// creaturesDispo starts at 0 here and must be raised again before the hard-mode timer can
		// decrement it.
		creaturesDispo = i_creaturesNumber = end_NumberPipe = end_NumberPipeInstant = 0;
		i_maxStars = 3;
		f_timer = 0;
        score = 0;
        label_Score.text = ts_score.str + " : " + score.ToString();
		l_allFatPipes.Clear();
        l_startPipe.Clear();
	    l_endPipe.Clear();
		b_isEnd = false;
		b_isFirstLaunch = true;

		//ARCADE
		TutoArcade_NumberEnds = 0;
		arcade_numberBlockedPipes = arcade_numberBonus = 0;
		spawnHammer = false;
		takeHammer = false;
		takeTimer = false;
		coefMultiplocator_score = currentCoefMultiplicator = 1;

		characterSpine.ResetChar();
		UIManager.Instance.Reset();
		s_pausePanel.Reset();
	}

	#region ARCADE
	
	/// <summary>
	/// Finishes an arcade round and refills the board. It shows the collected bonus, adjusts the
	/// timer, and drops the destroyed pipes as physics copies. Each column's remaining pipes then
	/// shift over the gaps, and new pipes fill the freed cells with a chance of a bonus. The last
	/// tween triggers EndMoving, which re-traces the new board.
	/// </summary>
	public void ARCADE_GoDestroy(){

		TutoArcade_NumberEnds++;
		
		// The label text is overwritten in order, so the multiplier wins over timer, which wins
		// over hammer. Only one sound plays: timer before hammer, and x2 only when neither was
		// taken.
		if(takeHammer || takeTimer || currentCoefMultiplicator != 1){
			bonusType.gameObject.SetActive(true);
			bonusType.GetComponent<TweenScale>().PlayForward();
			bonusType.GetComponent<TweenAlpha>().PlayForward();
			if(takeHammer){
				bonusType.text = ts_hammer.str;
				if(SaveVar.Instance.prefSounds.val && !takeTimer){
					SoundEventManager.I.Play(refBonusHammer,0f);
				}
			}
			if(takeTimer){
				bonusType.text = ts_time.str;
				if(SaveVar.Instance.prefSounds.val){
					SoundEventManager.I.Play(refBonusTimer,0f);
				}
			}
			if(currentCoefMultiplicator != 1){
				bonusType.text = "x" + currentCoefMultiplicator.ToString();
				if(SaveVar.Instance.prefSounds.val && !takeHammer && !takeTimer){
					SoundEventManager.I.Play(refBonusX2,0f);
				}
			}
		}else{
			if(SaveVar.Instance.prefSounds.val){
				SoundEventManager.I.Play(refPoint,0f);
			}
		}


		PipeScript s_lastPipe = null;
		PipeScript s_lastPipeDown = null;
		bool controlIfLast = false;
		takeHammer = false;
		GameManager.Instance.coefMultiplocator_score = GameManager.Instance.currentCoefMultiplicator = 1;
		int test = 0;
		// A timer bonus resets the clock; otherwise 7.5% of maxTime_Timer is given back, never
		// below 0. E.g. with 30 s that is 2.25 s: 10 s becomes 7.75 s, while 2 s becomes 0.
		if(takeTimer){
			f_timer = 0;
			takeTimer = false;
		}else if(f_timer < maxTime_Timer/100f*7.5f){
			f_timer = 0;
		}else{
			f_timer -= maxTime_Timer/100f*7.5f;
		}

		for(int i = 0; i < l_ARCADE_allNeedToDestroy.Count; i++){
			if(l_ARCADE_allNeedToDestroy[i] != null){
				s_lastPipe = l_ARCADE_allNeedToDestroy[i].GetComponent<PipeScript>();
				
				EnergyBarToolkit.FilledRenderer3D EnergyBase = s_lastPipe.GetComponentInChildren<EnergyBarToolkit.FilledRenderer3D>();
				EnergyBase.GetComponent<EnergyBar>().valueCurrent = 0;
						
				// Takes the last pooled copy, gives it the destroyed pipe's sprite, position
				// (nudged 1 along local z) and rotation, and lets physics throw it;
				// RemoveFallingPipe removes it after 5 seconds.
				var go_pipePhysics = l_stockPipesCopies[l_stockPipesCopies.Count-1];
				go_pipePhysics.SetActive(true);
				
				l_fallingPipes.Add(go_pipePhysics);
				l_stockPipesCopies.RemoveAt(l_stockPipesCopies.Count - 1);

				go_pipePhysics.GetComponent<UISprite>().spriteName = EnergyBase.name;
				go_pipePhysics.transform.position = s_lastPipe.transform.position;
				go_pipePhysics.transform.localPosition += new Vector3(0, 0, 1f);
				go_pipePhysics.GetComponent<Rigidbody>().isKinematic = false;
				StartCoroutine(go_pipePhysics.GetComponent<RemoveFallingPipe>().Delay_Remove(5f));
				go_pipePhysics.GetComponent<RemoveFallingPipe>().water.color = c_startWaterColor;
				go_pipePhysics.GetComponent<RemoveFallingPipe>().water.spriteName = go_pipePhysics.GetComponent<UISprite>().spriteName + "_fluid";
				go_pipePhysics.transform.eulerAngles = EnergyBase.transform.eulerAngles;
				
				if(s_lastPipe.currentParticle != null){
					s_lastPipe.currentParticle.GetComponent<ParticleSystem>().Stop();
				}
				// Random.Range with int arguments excludes the maximum, so the impulse x is -10..9
				// and y is -10..4.
				float val1 = UnityEngine.Random.Range(-10,10);
				float val2 = UnityEngine.Random.Range(-10,5);
				go_pipePhysics.GetComponent<Rigidbody>().AddForce(new Vector3(val1,val2), ForceMode.Impulse);
				if(s_lastPipe.bonusID != -1){
					arcade_numberBonus--;
				}
				s_lastPipe.b_isFalling = true;
			}
		}
		//tuto
		if(TutoArcade_NumberEnds < 5){
			randomBonusTuto = Random.Range(0, LevelGenerator.Instance.x_pipes);
			bonusTutoDone = false;
		}else if(arcade_numberBlockedPipes >= arcade_maxBlockedPipes){
			randomNewHammer = Random.Range(0, LevelGenerator.Instance.x_pipes);	
		}else if(arcade_numberBonus == 0){
			randomNewBonus = Random.Range(0, LevelGenerator.Instance.x_pipes);	
		}
		//fin tuto
		for(int x = 0; x < LevelGenerator.Instance.x_pipes; x++){
			for(int y = 0; y < LevelGenerator.Instance.y_pipes; y++){
				// Pipes are stored row by row, so cell (x, y) is at index y × x_pipes + x.
				s_lastPipe = LevelGenerator.Instance.l_allPipes[(y*LevelGenerator.Instance.x_pipes) + x].GetComponent<PipeScript>();
				EnergyBarToolkit.FilledRenderer3D EnergyBase = s_lastPipe.GetComponentInChildren<EnergyBarToolkit.FilledRenderer3D>();
			
				s_lastPipe.b_isMoving = true;
				controlIfLast = false;
				test = 0;
				// A falling cell copies the nearest non-falling pipe with a higher row index in
				// its column (sprite, rotation, shape name, blocked state, bonus) and tweens from
				// that pipe's position. The donor is then marked falling, so gaps move to the
				// lowest row indices for the second loop to refill.
				if(s_lastPipe.b_isFalling){
					for(int k = y+1; k < LevelGenerator.Instance.y_pipes; k++){
						if(!controlIfLast){							
							s_lastPipeDown = LevelGenerator.Instance.l_allPipes[(k*LevelGenerator.Instance.x_pipes) + x].GetComponent<PipeScript>();
							EnergyBarToolkit.FilledRenderer3D EnergyBase2 = s_lastPipeDown.GetComponentInChildren<EnergyBarToolkit.FilledRenderer3D>();
							if(!s_lastPipeDown.b_isFalling){
								if(s_lastPipe.SPR_pipe != null){
									s_lastPipe.SPR_pipe.spriteName = s_lastPipeDown.SPR_pipe.spriteName;
								}
								EnergyBase.GetComponent<EnergyBar>().valueCurrent = 0f;	
								EnergyBase.transform.eulerAngles = EnergyBase2.transform.eulerAngles;
								EnergyBase.name = EnergyBase2.name;
								
								s_lastPipe.isBlockedPipe = s_lastPipeDown.isBlockedPipe;
								s_lastPipe.bonusID = s_lastPipeDown.bonusID;
								s_lastPipe.baseTextureID = s_lastPipeDown.baseTextureID;
								if(s_lastPipe.bonusID == -1){
									s_lastPipe.TP_bonus.gameObject.SetActive(false);
								}else{
									s_lastPipe.TP_bonus.gameObject.SetActive(true);
									s_lastPipe.TP_bonus.GetComponent<UISprite>().spriteName = bonus[s_lastPipe.bonusID];
								}
								
								s_lastPipe.InitRotateTween();
								s_lastPipe.InitGame();
								
								s_lastPipeDown.b_isFalling = true;
								s_lastPipe.b_isFalling = false;
								
								s_lastPipe.TP_pipe.ResetToBeginning();
								s_lastPipe.TP_pipe.from = new Vector3( 0, s_lastPipeDown.transform.localPosition.y - s_lastPipe.transform.localPosition.y);
								s_lastPipe.TP_pipe.to = new Vector3( 0, 0);
								s_lastPipe.TP_pipe.PlayForward();

								s_lastPipe.TP_bonus.transform.position = s_lastPipeDown.transform.position;
								s_lastPipe.TP_bonus.from = s_lastPipe.TP_bonus.transform.localPosition;
								s_lastPipe.TP_bonus.ResetToBeginning();
								s_lastPipe.TP_bonus.PlayForward();

								controlIfLast = true;
							}
							test++;
						}
					}
				}
			}
			// Remaining falling cells become fresh pipes: shape name reset to "pipe", blocked and
			// bonus cleared, reinitialised, and tweened in from y_pipes + 3 units away. Every
			// cell's energy bar and canPass are cleared.
			for(int y = 0; y < LevelGenerator.Instance.y_pipes; y++){
				s_lastPipe = LevelGenerator.Instance.l_allPipes[(y*LevelGenerator.Instance.x_pipes) + x].GetComponent<PipeScript>();
				s_lastPipe.GetComponentInChildren<EnergyBar>().valueCurrent =0;
				s_lastPipe.canPass = false;
				if(s_lastPipe.b_isFalling){
					s_lastPipe.GetComponentInChildren<EnergyBarToolkit.FilledRenderer3D>().gameObject.name = "pipe";
					if(s_lastPipe.isBlockedPipe){	
						s_lastPipe.isBlockedPipe = false;				
					}
					if(s_lastPipe.bonusID != -1){
						s_lastPipe.bonusID = -1;	
						s_lastPipe.TP_bonus.gameObject.SetActive(false);	
					}
					s_lastPipe.InitRotateTween();
					s_lastPipe.InitGame();
					s_lastPipe.GetComponent<PipeScript>().Init();
					s_lastPipe.GetComponent<PipeScript>().b_isFalling = false;
					
					s_lastPipe.TP_pipe.ResetToBeginning();
					s_lastPipe.TP_pipe.from = new Vector3( 0, (LevelGenerator.Instance.y_pipes+3));
					s_lastPipe.TP_pipe.to = new Vector3( 0, 0);
					s_lastPipe.TP_pipe.PlayForward();

					s_lastPipe.TP_bonus.ResetToBeginning();
					s_lastPipe.TP_bonus.transform.position = s_lastPipe.TP_pipe.transform.position;
					s_lastPipe.TP_bonus.from = s_lastPipe.TP_bonus.transform.localPosition;
					s_lastPipe.TP_bonus.PlayForward();


					if(TutoArcade_NumberEnds < 5 && !bonusTutoDone && x == randomBonusTuto){
						// Tutorial rounds 1–4 place, in order, an x2 bonus, a timer bonus, a
						// blocked pipe and a hammer on one new pipe in the chosen column.
						if(TutoArcade_NumberEnds == 1){
							s_lastPipe.bonusID = 0;
							s_lastPipe.TP_bonus.gameObject.SetActive(true);
							s_lastPipe.TP_bonus.GetComponent<UISprite>().spriteName = bonus[0];	
							arcade_numberBonus++;
						}else if(TutoArcade_NumberEnds == 2){
							s_lastPipe.bonusID = 1;
							s_lastPipe.TP_bonus.gameObject.SetActive(true);
							s_lastPipe.TP_bonus.GetComponent<UISprite>().spriteName = bonus[1];	
							arcade_numberBonus++;
						}else if(TutoArcade_NumberEnds == 3){
							s_lastPipe.isBlockedPipe = true;
							switch (s_lastPipe.GetComponentInChildren<EnergyBarToolkit.FilledRenderer3D>().gameObject.name){
								case "pipe_straight":
									s_lastPipe.baseTextureID = 0;
									if(s_lastPipe.SPR_pipe != null){
										s_lastPipe.SPR_pipe.spriteName = "pipe_straight_blocked";
									}
									break;
								case "pipe_cross":
									s_lastPipe.baseTextureID = 1;
									if(s_lastPipe.SPR_pipe != null){
										s_lastPipe.SPR_pipe.spriteName = "pipe_cross_blocked";
									}
									break;
								case "pipe_curve":
									s_lastPipe.baseTextureID = 2;
									if(s_lastPipe.SPR_pipe != null){
										s_lastPipe.SPR_pipe.spriteName = "pipe_curve_blocked";
									}
									break;
							}
							if(s_lastPipe.SPR_pipe == null){
								// Pipes drawn by the energy-bar renderer rather than a sprite get
								// the blocked texture from modele at baseTextureID + 8.
								s_lastPipe.GetComponentInChildren<EnergyBarToolkit.FilledRenderer3D>().atlasTexturesForeground = modele[s_lastPipe.baseTextureID + 8].atlasTexturesForeground;
							}
							s_lastPipe.points = 50;
							arcade_numberBlockedPipes++;						
						}else if(TutoArcade_NumberEnds == 4){
							s_lastPipe.bonusID = 2;
							s_lastPipe.TP_bonus.gameObject.SetActive(true);
							s_lastPipe.TP_bonus.GetComponent<UISprite>().spriteName = bonus[2];	
							arcade_numberBonus++;
						}
						bonusTutoDone = true;
					}else if(TutoArcade_NumberEnds >= 5){
						// Hammer placement skips blocked cells, so if the chosen column's new
						// pipes are all blocked, no hammer appears this refill.
						if(arcade_numberBlockedPipes >= arcade_maxBlockedPipes && x == randomNewHammer && !spawnHammer){
							if(!s_lastPipe.isBlockedPipe){
								s_lastPipe.bonusID = 2;
								s_lastPipe.TP_bonus.gameObject.SetActive(true);
								s_lastPipe.TP_bonus.GetComponent<UISprite>().spriteName = bonus[2];	
								arcade_numberBonus++;
								spawnHammer = true;
							}
						}else if(arcade_numberBlockedPipes < arcade_maxBlockedPipes){
							spawnHammer = false;
							if(arcade_numberBonus == 0 && x == randomNewBonus && !s_lastPipe.isBlockedPipe){
								// Six equally likely outcomes: 0, 3 and 5 give x2 (1/2), 2 and 4
								// give a hammer (1/3), and 1 gives a timer (1/6).
								int state = Random.Range(0,6);
								arcade_numberBonus++;
								switch(state){
									case 0 :
										s_lastPipe.bonusID = 0;
										s_lastPipe.TP_bonus.gameObject.SetActive(true);
										s_lastPipe.TP_bonus.GetComponent<UISprite>().spriteName = bonus[0];	
										break;
									case 1 :
										s_lastPipe.bonusID = 1;
										s_lastPipe.TP_bonus.gameObject.SetActive(true);
										s_lastPipe.TP_bonus.GetComponent<UISprite>().spriteName = bonus[1];	
										break;
									case 2 :
										s_lastPipe.bonusID = 2;
										s_lastPipe.TP_bonus.gameObject.SetActive(true);
										s_lastPipe.TP_bonus.GetComponent<UISprite>().spriteName = bonus[2];	
										break;
									case 3 :
										s_lastPipe.bonusID = 0;
										s_lastPipe.TP_bonus.gameObject.SetActive(true);
										s_lastPipe.TP_bonus.GetComponent<UISprite>().spriteName = bonus[0];	
										break;
									case 4 :
										s_lastPipe.bonusID = 2;
										s_lastPipe.TP_bonus.gameObject.SetActive(true);
										s_lastPipe.TP_bonus.GetComponent<UISprite>().spriteName = bonus[2];	
										break;
									case 5 :
										s_lastPipe.bonusID = 0;
										s_lastPipe.TP_bonus.gameObject.SetActive(true);
										s_lastPipe.TP_bonus.GetComponent<UISprite>().spriteName = bonus[0];	
										break;
										
								}
							}
						}
					}
				}

			}
		}
		// s_lastPipe is now the last cell visited by the loops (last column, last row), so its
		// tween's end calls EndMoving once the refill finishes.
		EventDelegate.Add(s_lastPipe.TP_pipe.onFinished, new EventDelegate(this, "EndMoving"));
		
		// Clears the round's counters and b_isEnd so the refilled board can be traced and won
		// again.
		end_NumberPipe = end_NumberPipeInstant = 0;
		coefMultiplocator_score = 1;
		takeHammer = false;
		takeTimer = false;
		b_isEnd = false;
		l_ARCADE_allNeedToDestroy.Clear();
	}

	/// <summary>
	/// Runs after the refill tween. It clears the moving flags and disables renderers whose smooth
	/// change is off, then re-traces all start pipes on the new board. The matching arcade tutorial
	/// panel appears for rounds 1–4, and after round 4 the arcade tutorial flag (index 3) is
	/// cleared.
	/// </summary>
	public void EndMoving(){
		for(int i = 0; i < LevelGenerator.Instance.l_allPipes.Count; i++){
			PipeScript s_lastPipe = LevelGenerator.Instance.l_allPipes[i].GetComponent<PipeScript>();
			if(s_lastPipe.b_isMoving){
				s_lastPipe.b_isMoving = false;
			}
			if(!s_lastPipe.GetComponentInChildren<EnergyBarToolkit.FilledRenderer3D>().effectSmoothChange){
				s_lastPipe.GetComponentInChildren<EnergyBarToolkit.FilledRenderer3D>().enabled = false;
			}
		}

		Check_ConnectToValve_ARCADE();
		if(SaveVar.Instance.prefTuto.val.Substring(3,1) == "T"){
			if(TutoArcade_NumberEnds == 1){
				s_pausePanel.panelTuto.GetComponent<TutoPanel>().type = TutoPanel.parametters.AR_x2;
				s_pausePanel.panelTuto.GetComponent<TutoPanel>().TutoParametters();
			}
			if(TutoArcade_NumberEnds == 2){
				s_pausePanel.panelTuto.GetComponent<TutoPanel>().type = TutoPanel.parametters.AR_Timer;
				s_pausePanel.panelTuto.GetComponent<TutoPanel>().TutoParametters();
			}
			if(TutoArcade_NumberEnds == 3){
				s_pausePanel.panelTuto.GetComponent<TutoPanel>().type = TutoPanel.parametters.AR_BlockedPipe;
				s_pausePanel.panelTuto.GetComponent<TutoPanel>().TutoParametters();
			}
			if(TutoArcade_NumberEnds == 4){
				s_pausePanel.panelTuto.GetComponent<TutoPanel>().type = TutoPanel.parametters.AR_Hammer;
				s_pausePanel.panelTuto.GetComponent<TutoPanel>().TutoParametters();
			}
			if(TutoArcade_NumberEnds > 4){
				string tmp = SaveVar.Instance.prefTuto.val.Substring(0,3);
				SaveVar.Instance.prefTuto.val = tmp + "F";
			}
		}
		
	}

	#endregion	

	#region SFX
	public void sfxPipeRotate(){
		if(SaveVar.Instance.prefSounds.val){
			SoundEventManager.I.Play(refMove,0f);
		}
	}
    /// <summary>
    /// Plays the sound for the given creature number (1–3) with the catch sound; other numbers play
    /// nothing. A catch within about 0.2 seconds of the previous one is delayed by 0.2 seconds so
    /// the two do not overlap.
    /// </summary>
    public void sfxCreatureSaved(int number_creatureSaved){
		float val = 0.0f;
    	switch (number_creatureSaved){
			case 1:
				if(SaveVar.Instance.prefSounds.val){
					if(canPlay_CatchBestiole){
						val = 0f;
					}else{
						val = 0.2f;
					}
					SoundEventManager.I.Play(refBestiole1, val);
					SoundEventManager.I.Play(refCatchBubble, val);
					StartCoroutine(DelayPlay_CatchBestiole(val + 0.2f));
				}
				break;
			case 2:
				if(SaveVar.Instance.prefSounds.val){
					if(canPlay_CatchBestiole){
						val = 0f;
					}else{
						val = 0.2f;
					}
					SoundEventManager.I.Play(refBestiole2, val);
					SoundEventManager.I.Play(refCatchBubble, val);
					StartCoroutine(DelayPlay_CatchBestiole(val + 0.2f));
				}
				break;
			case 3:
				if(SaveVar.Instance.prefSounds.val){
					if(canPlay_CatchBestiole){
						val = 0f;
					}else{
						val = 0.2f;
					}
					SoundEventManager.I.Play(refBestiole3, val);
					SoundEventManager.I.Play(refCatchBubble, val);
					StartCoroutine(DelayPlay_CatchBestiole(val + 0.2f));
				}
				break;
		}
    }
	/// <summary>
	/// Lowers the flag for the given delay; when two coroutines overlap, the first to finish raises
	/// it again.
	/// </summary>
	IEnumerator DelayPlay_CatchBestiole(float delay){
		canPlay_CatchBestiole = false;
        yield return new WaitForSeconds(delay);
        if(!canPlay_CatchBestiole){
			canPlay_CatchBestiole = true;
		}
    }

	public void sfxWater_Play(){
		AS_water.Play();
		// Arcade keeps the ambience under the water sound; the other modes stop it.
		if(!SaveVar.Instance.isArcadeMode){
			AS_ambiance.Stop();
		}
	}
    public void sfxWater_Stop(){
		AS_water.Stop();
	}
    #endregion
	public void WaterColor(){
		// Random.Range with ints excludes the maximum, so any entry can be chosen; an empty array
		// makes the index 0 out of range.
		int number = Random.Range(0, randomWaterColor.Length);
		c_startWaterColor = randomWaterColor[number];
	}

	/// <summary>
	/// Reverses the label tweens if the label has fully grown, otherwise hides it straight away.
	/// </summary>
	public void ResetBonus_label(){
		if(bonusType.transform.localScale == bonusType.GetComponent<TweenScale>().to){
			bonusType.GetComponent<TweenScale>().PlayReverse();
			bonusType.GetComponent<TweenAlpha>().PlayReverse();
		}else{
			bonusType.gameObject.SetActive(false);
		}
	}

	#region EXPLOSE ARCADE
	/// <summary>
	/// Visual end of an arcade run. Each pipe's sprite is saved in initSprite, then a roll of 0–8
	/// damages it (1, 3, 7), hides it (0, 2, 8) or leaves it (4, 5, 6). One random segment of each
	/// gauge breaks; left segments with a lower index and right segments with a higher index are
	/// hidden. Both gauges need at least one segment.
	/// </summary>
	void ExplosePipes(){
		particle_explosion.gameObject.SetActive(true);
		particle_explosion.Play();
		particle_smoke.gameObject.SetActive(true);
			for(int i = 0; i < LevelGenerator.Instance.l_allPipes.Count; i++){
				LevelGenerator.Instance.l_allPipes[i].GetComponent<PipeScript>().initSprite = LevelGenerator.Instance.l_allPipes[i].GetComponent<PipeScript>().TP_pipe.GetComponentInChildren<UISprite>().spriteName;
				int random = Random.Range(0,9);
				switch(random){
					case 1:
						LevelGenerator.Instance.l_allPipes[i].GetComponent<PipeScript>().TP_pipe.GetComponentInChildren<UISprite>().spriteName = "pipe_blocked02";
						break;
					case 3 :
						LevelGenerator.Instance.l_allPipes[i].GetComponent<PipeScript>().TP_pipe.GetComponentInChildren<UISprite>().spriteName = "pipe_straight_03";
						break;
					case 7 :
						LevelGenerator.Instance.l_allPipes[i].GetComponent<PipeScript>().TP_pipe.GetComponentInChildren<UISprite>().spriteName = "pipe_straight_05";
						break;
					case 0 :
						LevelGenerator.Instance.l_allPipes[i].SetActive(false);
						break;
					case 2 :
						LevelGenerator.Instance.l_allPipes[i].SetActive(false);
						break;
					case 8 :
						LevelGenerator.Instance.l_allPipes[i].SetActive(false);
						break;

				}			
			}
			int randomLeft = Random.Range(0, s_leftGauge.l_allGaugeSelected.Count);
			int randomRight = Random.Range(0, s_rightGauge.l_allGaugeSelected.Count);
			for(int i = s_leftGauge.l_allGaugeSelected.Count - 1; i >= 0; i--){
				if(i == randomLeft){
					s_leftGauge.l_allGaugeSelected[i].GetComponentInChildren<UISprite>().spriteName = "gauge_broken";
					s_leftGauge.l_allGaugeSelected[i].GetComponentInChildren<UISprite>().flip = UISprite.Flip.Vertically;
					s_leftGauge.l_allGaugeSelected[i].GetComponent<EnergyBarToolkit.FilledRenderer3D>().effectSmoothChange = false;
					s_leftGauge.l_allGaugeSelected[i].GetComponent<EnergyBar>().valueCurrent = 0;
				}else if(i < randomLeft){
					s_leftGauge.l_allGaugeSelected[i].SetActive(false);
				}
			}
			bubbleLeft.gameObject.SetActive(false);
			s_leftGauge.t_botGauge.gameObject.SetActive(false);
			particle_smoke.transform.position = s_leftGauge.l_allGaugeSelected[randomLeft].transform.position;
			particle_smoke.Play();
			for(int i = 0; i < s_rightGauge.l_allGaugeSelected.Count; i++){
				if(i == randomRight){
					s_rightGauge.l_allGaugeSelected[i].GetComponentInChildren<UISprite>().spriteName = "gauge_broken";
					s_rightGauge.l_allGaugeSelected[i].GetComponent<EnergyBarToolkit.FilledRenderer3D>().effectSmoothChange = false;
					s_rightGauge.l_allGaugeSelected[i].GetComponent<EnergyBar>().valueCurrent = 0;
				}else if(i > randomRight){
					s_rightGauge.l_allGaugeSelected[i].SetActive(false);
				}
			}
			s_rightGauge.t_topGauge.gameObject.SetActive(false);
	}

	/// <summary>
	/// Reverses ExplosePipes: reactivates pipes, restores their saved sprites, and clears every
	/// blocked pipe, lowering arcade_numberBlockedPipes for each. Segments come back with the left
	/// gauge full (100) and the right empty (0).
	/// </summary>
	void ResetExplosion(){
			for(int i = 0; i < LevelGenerator.Instance.l_allPipes.Count; i++){
				LevelGenerator.Instance.l_allPipes[i].SetActive(true);
				PipeScript t_pipeScript = LevelGenerator.Instance.l_allPipes[i].GetComponent<PipeScript>();
				t_pipeScript.TP_pipe.GetComponentInChildren<UISprite>().spriteName = t_pipeScript.initSprite;
				if(t_pipeScript.isBlockedPipe){
					switch (t_pipeScript.GetComponentInChildren<EnergyBarToolkit.FilledRenderer3D>().gameObject.name){
						case "pipe_straight":
							Debug.Log(t_pipeScript.name + "est straight " + t_pipeScript.SPR_pipe);
							t_pipeScript.baseTextureID = 0;
							if(t_pipeScript.SPR_pipe != null){
								t_pipeScript.SPR_pipe.spriteName = "pipe_straight";
							}
							break;
						case "pipe_cross":
							Debug.Log(t_pipeScript.name + "est cross " + t_pipeScript.SPR_pipe);
							t_pipeScript.baseTextureID = 1;
							if(t_pipeScript.SPR_pipe != null){
								t_pipeScript.SPR_pipe.spriteName = "pipe_cross";
							}
							break;
						case "pipe_curve":
							Debug.Log(t_pipeScript.name + "est curve " + t_pipeScript.SPR_pipe);
							t_pipeScript.baseTextureID = 2;
							if(t_pipeScript.SPR_pipe != null){
								t_pipeScript.SPR_pipe.spriteName = "pipe_curve";							
							}
							break;
					}
					arcade_numberBlockedPipes--;
					t_pipeScript.isBlockedPipe = false;

				} 
			}
			// reset gauge
			for(int i = s_leftGauge.l_allGaugeSelected.Count-1; i >= 0 ; i--){
				s_leftGauge.l_allGaugeSelected[i].SetActive(true);
				s_leftGauge.l_allGaugeSelected[i].GetComponentInChildren<UISprite>().spriteName = "gauge_valve";
				s_leftGauge.l_allGaugeSelected[i].GetComponentInChildren<UISprite>().flip = UISprite.Flip.Vertically;
				s_leftGauge.l_allGaugeSelected[i].GetComponent<EnergyBarToolkit.FilledRenderer3D>().effectSmoothChange = true;
				s_leftGauge.l_allGaugeSelected[i].GetComponent<EnergyBar>().valueCurrent = 100;
			}
			bubbleLeft.gameObject.SetActive(true);
			s_leftGauge.t_botGauge.gameObject.SetActive(true);
			for(int i = 0; i < s_rightGauge.l_allGaugeSelected.Count; i++){
				s_rightGauge.l_allGaugeSelected[i].SetActive(true);
				s_rightGauge.l_allGaugeSelected[i].GetComponentInChildren<UISprite>().spriteName = "gauge_valve";
				s_rightGauge.l_allGaugeSelected[i].GetComponent<EnergyBarToolkit.FilledRenderer3D>().effectSmoothChange = true;
				s_rightGauge.l_allGaugeSelected[i].GetComponent<EnergyBar>().valueCurrent = 0;
			}
			s_rightGauge.t_topGauge.gameObject.SetActive(true);
			s_rightGauge.t_topGauge.GetComponent<EnergyBar>().valueCurrent = 0;
			s_rightGauge.t_botGauge.GetComponent<EnergyBar>().valueCurrent = 0;
	}

	#endregion

	/// <summary>
	/// Second chance for hard mode. The timer restarts, UI stars reset, and all three creatures
	/// return to the first three fat pipes. It needs s_creatures and l_allFatPipes to hold at least
	/// three entries.
	/// </summary>
	public void TimeAttack_SecondChance(){
		f_timer = 0;
		b_isEnd = false;
		characterSpine.ResetChar();
		UIManager.Instance.Reset();
		creaturesDispo = 3;
		l_allFatPipes[0].transform.parent.GetComponent<PipeScript>().b_containCreature = true;
		l_allFatPipes[1].transform.parent.GetComponent<PipeScript>().b_containCreature = true;
		l_allFatPipes[2].transform.parent.GetComponent<PipeScript>().b_containCreature = true;
		s_creatures[0].Init();
		s_creatures[1].Init();
		s_creatures[2].Init();
		AS_ambiance.Play();
	}
}
