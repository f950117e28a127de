/*
 * Drives the in-game HUD. It places the pause button and timer near the top of the screen, shows
 * either star slots or an arcade score depending on the mode, shrinks a timer gauge each frame and
 * plays an accelerating tic-tac while time runs low. Update decides when the SFX_Timer coroutine
 * runs. The coroutine reschedules itself with a shorter delay, and when the game is paused it
 * stops and leaves isPause set so Update can restart it at lastDelay. Reset returns stars, gauge,
 * flags and delay to their start state for a new attempt.
 */
using UnityEngine;
using System.Collections;

public class UIManager : MonoBehaviour {

	private static UIManager instance;

	
	public UISprite UIstars_1;
	public UISprite UIstars_2;
	public UISprite UIstars_3;
	public UISprite eyes1;
	public UISprite eyes2;
	public UISprite eyes3;
	public GameObject barSeparator1;
	public GameObject barSeparator2;
	public GameObject score;
	public Transform t_timerGauge;
	public Transform timerHolder;
	public Transform button_pause;
	public Transform button_hammer;
	public GameObject[] creature;
	public int creatures_save;

	/// <summary>
	/// Last delay chosen by the tick coroutine; Update resumes ticking with it after a pause.
	/// </summary>
	private float lastDelay;
	private Color initColor;
	private bool goTicTac;
	private bool goPlaySFXEnd;
	private bool isTac;
	private bool once;
	private bool isPause;

	public static UIManager Instance{
		get {
			return instance;
		}
	}

	void Awake(){
		// There is no duplicate check, so the most recently awakened UIManager becomes Instance.
		// The first star's color is kept as the normal color that Reset restores to all three
		// stars.
		instance=this;
		initColor = UIstars_1.color;
	}

	// Use this for initialization
	void Start () {

		float screenX = Screen.width * 0.91f;
		float screenY = Screen.height * 0.96f;
		// The vertical position depends on PluginScript.Instance.pub: 87% of the screen height
		// when it is set and 94% otherwise. The pause button sits at 91% of the screen width.
		if (PluginScript.Instance.pub)
			screenY = Screen.height * 0.87f;
		else
			screenY = Screen.height * 0.94f;
		// Converting through this object's camera keeps each transform's own z, and the timer
		// holder also keeps its x.
		Vector3 pos = GetComponent<Camera>().ScreenToWorldPoint(new Vector3(screenX, screenY, 0));                     
		button_pause.position = new Vector3(pos.x, pos.y, button_pause.position.z);

		float screenY_Timer = 0;
		if (PluginScript.Instance.pub)
			screenY_Timer = Screen.height * 0.87f;
		else
			screenY_Timer = Screen.height * 0.94f;
		Vector3 pos_timerY = GetComponent<Camera>().ScreenToWorldPoint(new Vector3(0, screenY_Timer, 0));
		timerHolder.position = new Vector3(timerHolder.position.x, pos_timerY.y, timerHolder.position.z);

		// Normal mode has no timer, so the gauge's grandparent object is hidden.
		if (!LevelGenerator.Instance.isHardMode && !LevelGenerator.Instance.isArcadeMode)
			t_timerGauge.transform.parent.parent.gameObject.SetActive(false);

		score.GetComponent<TweenScale> ().ResetToBeginning ();

		if(LevelGenerator.Instance.isHardMode){
			UIstars_1.gameObject.SetActive(true);
			UIstars_2.gameObject.SetActive(true);
			UIstars_3.gameObject.SetActive(true);
			barSeparator1.SetActive(true);
			barSeparator2.SetActive(true);
		}
		if(LevelGenerator.Instance.isArcadeMode){
			UIstars_1.gameObject.SetActive(false);
			UIstars_2.gameObject.SetActive(false);
			UIstars_3.gameObject.SetActive(false);
			barSeparator1.SetActive(false);
			barSeparator2.SetActive(false);
			score.GetComponent<UILabel> ().text = GameManager.Instance.ts_score.str+" : "+ GameManager.Instance.score.ToString ()	;
			score.SetActive (true);
		}else{
			score.SetActive(false);
		}
		

	}
		

	void Update () {
		if (LevelGenerator.Instance.isHardMode || LevelGenerator.Instance.isArcadeMode) {

			if (GameManager.Instance.f_timer < GameManager.Instance.maxTime_Timer) {
				// Gauge width is the fraction of time remaining: with maxTime_Timer 60 and f_timer
				// 45 it is 0.25.
				t_timerGauge.localScale = new Vector3 (1f / GameManager.Instance.maxTime_Timer * (GameManager.Instance.maxTime_Timer - GameManager.Instance.f_timer), 1f, 1f);
				if(LevelGenerator.Instance.isArcadeMode){
					// Arcade ticks through the whole last 30% of the time.
					if (t_timerGauge.localScale.x <= 0.3f) {
						// goTicTac makes the coroutine start once per low-time stretch; leaving
						// the stretch stops it and clears the flag.
						if (!goTicTac) {
							StartCoroutine ("SFX_Timer", 0);
							isTac = false;
							goTicTac = true;
						}
						if (!GameManager.Instance.b_isPause && isPause && goTicTac){
							StartCoroutine("SFX_Timer",lastDelay);
							isPause=false;
						}
					} else {
						StopCoroutine ("SFX_Timer");
						goTicTac = false;
					}
				}else{
					if (GameManager.Instance.b_isEnd == false){
						// Hard mode ticks in three bands, the last ninth of each third of the
						// gauge: (0, 1/9], (3/9, 4/9] and (6/9, 7/9]. With 90 seconds, that is
						// while 10 or fewer, 31-40 or 61-70 seconds remain.
						if ((t_timerGauge.localScale.x >0f && t_timerGauge.localScale.x <= 0.111111111f)
						 || (t_timerGauge.localScale.x > 0.333333333f && t_timerGauge.localScale.x <= 0.4444444445f)
						 || (t_timerGauge.localScale.x > 0.666666667f && t_timerGauge.localScale.x <= 0.777777778f))
						{
							if (!goTicTac) {
								StartCoroutine ("SFX_Timer", 0);
								isTac = false;
								goTicTac = true;
							}
							if (!GameManager.Instance.b_isPause && isPause && goTicTac){
								StartCoroutine("SFX_Timer",lastDelay);
								isPause=false;
							}
						}
						else {
						StopCoroutine ("SFX_Timer");
						goTicTac = false;
						}
					}else{
						StopCoroutine ("SFX_Timer");
						goTicTac = false;
					}
				}
				
			} else {
				StopCoroutine ("SFX_Timer");
				goTicTac = false;
				// In arcade, goPlaySFXEnd is set once time runs out and stays set until Reset.
				if (LevelGenerator.Instance.isArcadeMode){
					if(!goPlaySFXEnd){
							
							goPlaySFXEnd =true;
						}
				}
			}
		}

	}

	

	/// <summary>
	/// Greys star max_stars+1 and gives its eyes the yeux_morts sprite. Only values 0 to 2 change
	/// anything, and earlier calls are not undone, so lowering the count one step at a time greys
	/// the stars cumulatively.
	/// </summary>
	public void checkStars_IG(int max_stars){
		switch (max_stars) {
		case 2:
			UIstars_3.color = new Color (0.3f, 0.3f, 0.3f, 0.5f);
			eyes3.spriteName = "yeux_morts";
			break;
		case 1:
			UIstars_2.color = new Color (0.3f, 0.3f, 0.3f, 0.5f);
			eyes2.spriteName = "yeux_morts";
			break;
		case 0:
			UIstars_1.color = new Color (0.3f, 0.3f, 0.3f, 0.5f);
			eyes1.spriteName = "yeux_morts";
			break;
		}
	}

	public void Reset(){
		UIstars_1.color = UIstars_2.color = UIstars_3.color =initColor;
		eyes1.spriteName = eyes2.spriteName = eyes3.spriteName = "yeux_ouverts";
		t_timerGauge.localScale = new Vector3(1,1,1);
		// The timer group is hidden in normal mode and shown in hard and arcade modes, and it is
		// touched only when its current state differs.
		if (!LevelGenerator.Instance.isHardMode && !LevelGenerator.Instance.isArcadeMode && t_timerGauge.transform.parent.parent.gameObject.activeSelf) {
			t_timerGauge.transform.parent.parent.gameObject.SetActive (false);
		} else if(!t_timerGauge.transform.parent.parent.gameObject.activeSelf && (LevelGenerator.Instance.isHardMode || LevelGenerator.Instance.isArcadeMode)) {
			t_timerGauge.transform.parent.parent.gameObject.SetActive(true);
		}

		if(LevelGenerator.Instance.isArcadeMode){
			UIstars_1.gameObject.SetActive(false);
			UIstars_2.gameObject.SetActive(false);
			UIstars_3.gameObject.SetActive(false);
			barSeparator1.SetActive(false);
			barSeparator2.SetActive(false);
			score.GetComponent<UILabel> ().text = GameManager.Instance.ts_score.str+" : "+ GameManager.Instance.score.ToString ()	;
			score.SetActive (true);
		}else{
			UIstars_1.gameObject.SetActive(true);
			UIstars_2.gameObject.SetActive(true);
			UIstars_3.gameObject.SetActive(true);
			barSeparator1.SetActive(true);
			barSeparator2.SetActive(true);
			score.SetActive(false);
		}

		creatures_save = 0;
		isTac = goTicTac = goPlaySFXEnd =isPause = false;
		lastDelay = 0;
	}

	IEnumerator SFX_Timer(float delay){
		once = false;
		yield return new WaitForSeconds(delay);
		// A zero delay, used for the first tick, makes that tick play at once and is treated as 1
		// before shortening.
		if (!once) {
			if (isTac) {
				if(SaveVar.Instance.prefSounds.val)
					SoundEventManager.I.Play (GameManager.Instance.refTimerTac, 0);
			} else {
				if(SaveVar.Instance.prefSounds.val)
					SoundEventManager.I.Play (GameManager.Instance.refTimerTic, 0);
			}
			isTac = !isTac;
			if (delay == 0) {
				delay = 1;
			}
			// Each tick shortens the wait by 0.045 s in arcade and 0.12 s in hard mode until it
			// reaches 0.3 s or less, where it is pinned at 0.3. In hard mode the waits run 0.88,
			// 0.76, 0.64, 0.52, 0.40, 0.28, then stay at 0.3.
			if (delay > 0.3f) {
				if (LevelGenerator.Instance.isArcadeMode) {
					delay -= 0.045f;
				} else if (LevelGenerator.Instance.isHardMode){
					delay -= 0.12f;
				}
			} else {
				delay = 0.3f;
			}
			lastDelay = delay;
			once = true;
			// While paused, the coroutine stops itself and sets isPause; Update restarts it with
			// lastDelay once b_isPause clears.
			if(!GameManager.Instance.b_isPause)
				StartCoroutine("SFX_Timer",delay);
			else{
				isPause=true;
				StopCoroutine("SFX_Timer");
			}
		}
	}
}
