/*
 * Persistent singleton that holds saved preferences, replay and mode state, and the grid and
 * difficulty values derived from a level or chapter number. Awake keeps the first instance and
 * carries it across scene loads. Instance searches the scene when it is read before Awake has run.
 * The difficulty steps share fields: Change_XPipes sets the column count, the row bounds and
 * ecartX; Change_YPipes reads those to pick the row count; ChangeDeviations caps against that row
 * count. Cheat applies one-shot static flags to the per-level stats and clears each flag after it
 * runs.
 */
using UnityEngine;



public class SaveVar : MonoBehaviour {

	/// <summary>
	/// Backing field for Instance, set by Awake or by the lazy scene search in the getter.
	/// </summary>
	private static SaveVar instance;

	[Header("Preferences")]
	public PlayerPreference prefHighScore;
	/// <summary>
	/// Indexed by level number. Base normal chapters use 1 to ChaptersPerMode*20 and base hard
	/// chapters follow them. Extra chapters sit above offsets of 2000 (normal) and 4000 (hard), as
	/// Cheat computes.
	/// </summary>
	public PlayerPreferenceArrayString prefLevelsStats;
	public PlayerPreferenceBool prefFirstLaunch;
	public PlayerPreferenceBool prefFirstSignIn;
	public PlayerPreferenceBool prefSounds;
	public PlayerPreferenceString prefTuto;
	public PlayerPreference prefNumberGame;
	public PlayerPreference prefLastChapterN;
	public PlayerPreference prefLastChapterH;
	public PlayerPreferenceBool neverAsk;

	[Header("Var for Replay")]
	public bool b_isReplay;
	public int current_RandomSeed;
	public int currentLevel;
	public int currentLevelName;

	[Header("Level need to play")]
	public int nextLevel;

	[Header("Mode selected")]
	public bool isNormalMode;
	public bool isHardMode;
	public bool isArcadeMode;

	[Header("Level config")]
	public int ChaptersPerMode;
	public int AdditionalChaptersPerMode;
	public int numberPipeRotate;
	public int deviations;
	/// <summary>
	/// Upper bound for deviations, recomputed as yPipes - 1 in ChangeDeviations.
	/// </summary>
	int maxDeviations;
	public int xPipes;
	public int yPipes;
	public int min_X_Pipes;
	public int max_X_Pipes;
	public int min_Y_Pipes;
	public int max_Y_Pipes;
	public int ecartX;
	public int ecartY;
	public int coefX;
	public int coefY;
	/// <summary>
	/// These static flags, together with chapterNeedCheat, request one-shot edits that Cheat
	/// performs and then clears.
	/// </summary>
	public static bool cheatMode;
	public static bool resetLvlN120;
	public static bool resetLvlH120;
	public static bool resetLvlN;
	public static bool resetLvlH;
	public static bool completeLvlN;
	public static bool completeLvlH;
	public static bool resetAll;
	public static int chapterNeedCheat;

	[Header("Equilibrage")]
	public int ecartLevel;
	public int coefLevel;
	public int coefYPipes;
	/// <summary>
	/// Set by Change_YPipes: levels up to 60 use addCoefY 1 and addCoefLevel 0, and later levels
	/// use the reverse.
	/// </summary>
	int addCoefY;
	int addCoefLevel;

	public static SaveVar Instance{
		get {
			// Lazy lookup for reads that happen before Awake; it stays null if no SaveVar is
			// loaded.
			if (instance == null)
				instance = FindObjectOfType<SaveVar>();
			return instance;
		}
	}

	// Use this for initialization
	void Awake () {
		// A second SaveVar removes only its own component, which leaves the first instance in
		// charge.
		if (instance != null && instance != this) {
			Destroy (this);
			return;
		} else {
			instance = this;
		}

		// Surviving scene loads lets preferences and the chosen mode carry over. Setting timeScale
		// to 1 restores normal speed whenever this object wakes.
		DontDestroyOnLoad (this);
		Time.timeScale = 1;
	}
	
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		// Escape is also what Unity reports for the Android back button. It acts only in the Menu
		// scene and only when the current panel is fully shown (alpha 1). From the home panel it
		// opens the quit panel; from any other panel it goes to the stored back panel.
		if(Input.GetKeyDown(KeyCode.Escape)){
			if(Application.loadedLevelName=="Menu" && HomeManager.Instance._currentPanel.GetComponent<UIPanel>().alpha==1){
				if(HomeManager.Instance._currentPanel==HomeManager.Instance.panelHome)
					HomeManager.Instance.ShowPanel(HomeManager.Instance.panelQuit);
				else
					HomeManager.Instance.ShowPanel(HomeManager.Instance._backPanel);
			}
        }
	}

	public void Change_NumberRotate(int level){
		// Chapters are 20 levels each: result is 1 for levels 0-19, 2 for 20-39, and so on.
		// Example: level 45 gives result 3 and 50 rotations. Results above 10 (level 200 and up)
		// take the else branch and get 100.
		int result = level/20+1;
		if(result>0 && result <=10){
			switch(result){
			case 1:
				// Inside the first chapter, levels 1-2 get 10, 3-5 get 20, 6-10 get 30, and level
				// 0 or levels 11-19 get 40.
				if(level>0 && level<=2)
					numberPipeRotate = 10;
				else if(level >2 && level <=5)
					numberPipeRotate = 20;
				else if(level>5 && level<=10)
					numberPipeRotate=30;
				else
					numberPipeRotate =40;
				break;
			case 2:
				numberPipeRotate=50;
				break;
			case 3:
				numberPipeRotate = 50;
				break;
			case 4:
				numberPipeRotate =60;
				break;
			case 5:
				numberPipeRotate =60;
				break;
			case 6:
				numberPipeRotate =70;
				break;
			case 7:
				numberPipeRotate =70;
				break;
			case 8:
				numberPipeRotate =80;
				break;
			case 9:
				numberPipeRotate =80;
				break;
			case 10:
				numberPipeRotate =90;
				break;
			case 11:
				numberPipeRotate =90;
				break;
			case 12:
				numberPipeRotate =100;
				break;
			}
		}else{
			numberPipeRotate=100;
		}
	}

	public void ChangeDeviations(int level){
		// Uses the same chapter mapping as Change_NumberRotate. Example: level 85 gives result 5
		// and 4 deviations, and level 200 or higher gives 7.
		int result = level/20+1;
		if(result>0 && result <=10){
			switch(result){
			case 1:
				deviations = 1;
				break;
			case 2:
				deviations = 2;
				break;
			case 3:
				deviations = 2;
				break;
			case 4:
				deviations =3;
				break;
			case 5:
				deviations =4;
				break;
			case 6:
				deviations =3;
				break;
			case 7:
				deviations =4;
				break;
			case 8:
				deviations =5;
				break;
			case 9:
				deviations =5;
				break;
			case 10:
				deviations =6;
				break;
			case 11:
				deviations =6;
				break;
			case 12:
				deviations =6;
				break;
			}
		}else{
			deviations=7;
		}
		// Caps deviations at one less than the current row count, so yPipes must already be set
		// for this level. With yPipes 4, level 85's value of 4 becomes 3.
		maxDeviations = yPipes-1;
		if(deviations>maxDeviations)
			deviations = maxDeviations;

	}

	public void Change_XPipes(int chapitre){
		// ecartX is the number of chapters per added column. Example: min_X_Pipes 4 and
		// max_X_Pipes 8 give 20/4-1 = 4, so chapter 9 gives coefX 2 and xPipes 6.
		ecartX = 20/(max_X_Pipes-min_X_Pipes)-1;
		coefX = chapitre/ecartX;

		// Row bounds are recomputed only when the column count changes; ecartY below is recomputed
		// on every call.
		if(xPipes!=min_X_Pipes+coefX)
		{
			xPipes=min_X_Pipes+coefX;
			if(xPipes<min_X_Pipes)
				xPipes=min_X_Pipes;
			else if(xPipes>max_X_Pipes)
				xPipes=max_X_Pipes;
			
			// Continuing the example: min_Y_Pipes = 4+2-1 = 5 and max_Y_Pipes = 6+7/2 = 9, and
			// yPipes is pulled into that range.
			min_Y_Pipes=min_X_Pipes+min_X_Pipes/2-1;
			max_Y_Pipes = xPipes+(max_X_Pipes-1)/2;
			if(yPipes<min_Y_Pipes)
				yPipes=min_Y_Pipes;
			else if(yPipes>max_Y_Pipes)
				yPipes=max_Y_Pipes;

		}



		// With ecartX 4 and rows 5-9 this gives 20*3/5 = 12.
		ecartY=20*(ecartX-1)/(max_Y_Pipes-min_Y_Pipes+1);

	}

	public void Change_YPipes(int level){
		// Reads ecartX and the row bounds left by Change_XPipes. Up to level 60 a cycle spans
		// ecartX-1 chapters; after that it spans ecartX chapters and the level is shifted by 20.
		if(level<=60){
			addCoefY=1;
			addCoefLevel=0;
		}else{
			addCoefY=0;
			addCoefLevel=1;
		}
		// Levels per added row. Example with ecartX 4 and rows 5-9: level 30 gives 3*20/5 = 12,
		// and level 100 gives 4*20/5 = 16.
		ecartLevel=(ecartX-addCoefY)*20/(max_Y_Pipes-min_Y_Pipes+1);
		// coefLevel counts the full row cycles already passed, capped at ecartX. Level 30 gives
		// 29/60 = 0; level 100 gives 119/80 = 1.
		if((level-1+20*addCoefLevel)/((ecartX-addCoefY)*20)>=ecartX){
			coefLevel = ecartX;
		}else{
			coefLevel=(level-1+20*addCoefLevel)/((ecartX-addCoefY)*20);
		}

		// Rows added within the current cycle. Level 30 gives 29/12 = 2, so yPipes is 7; level 100
		// gives (119-80)/16 = 2, also 7.
		coefYPipes=(level-1+20*addCoefLevel-(ecartX-addCoefY)*20*coefLevel)/ecartLevel;
		yPipes=min_Y_Pipes+coefYPipes;
		if(yPipes<min_Y_Pipes)
			yPipes=min_Y_Pipes;
		else if(yPipes>max_Y_Pipes){
			yPipes=max_Y_Pipes;
		}
	}

	public void ArcadeMode_parameters(){
		// Zeroing and then clamping gives the smallest grid when the minimums are positive.
		// Example: min_X_Pipes 4 and max_X_Pipes 8 give xPipes 4, rows 5 to 7 and yPipes 5.
		xPipes = 0;
		yPipes = 0;
		if(xPipes<min_X_Pipes)
			xPipes=min_X_Pipes;
		else if(xPipes>max_X_Pipes)
			xPipes=max_X_Pipes;
		
		min_Y_Pipes=min_X_Pipes+min_X_Pipes/2-1;
		max_Y_Pipes = xPipes+(max_X_Pipes-1)/2;
		if(yPipes<min_Y_Pipes)
			yPipes=min_Y_Pipes;
		else if(yPipes>max_Y_Pipes)
			yPipes=max_Y_Pipes;
	}



	public void GoAskForRate() {
		// Opens the rate dialog on the GameManager unless the stored never-ask flag is set.
		if(!neverAsk.val){
			
			GameManager.Instance.panelDialog.gameObject.SetActive(true);	
			GameManager.Instance.GetComponent<DialogBoxDemoControlScript> ().show ();
			
		}
	}

	public void Cheat(){
		// Per-chapter actions need a positive chapterNeedCheat; resetAll is handled even when it
		// is zero.
		if(chapterNeedCheat>0){
			if(resetLvlN120){
				if(chapterNeedCheat<=ChaptersPerMode){
					Debug.Log("[CHEAT]reset 0 bestioles lvl "+(1+(20*(chapterNeedCheat-1)))+ " et "+(20+(20*(chapterNeedCheat-1)))+" en mode normal");
					// Base normal chapter c covers levels 20(c-1)+1 to 20c; only its first and
					// last levels are written here.
					prefLevelsStats[1+(20*(chapterNeedCheat-1))]="FFTTT";
					Debug.Log("[CHEAT]level 1 N "+(1+(20*(chapterNeedCheat-1))));
					prefLevelsStats[20+(20*(chapterNeedCheat-1))]="FFTTT";
					Debug.Log("[CHEAT]level 20 N "+(20+(20*(chapterNeedCheat-1))));
				}else{

					// The sum simplifies to (c-1)*20+2000. Example: ChaptersPerMode 6 and chapter
					// 8 give 2140, so levels 2141 and 2160.
					int chapitre = (ChaptersPerMode+(chapterNeedCheat-ChaptersPerMode)-1)*20+2000;
					Debug.Log("[CHEAT]reset 0 bestioles lvl "+(1+chapitre)+ " et "+(20+chapitre)+" en mode normal");
					prefLevelsStats[1+chapitre]="FFTTT";
					Debug.Log("[CHEAT]level 1 N "+(1+chapitre));
					prefLevelsStats[20+chapitre]="FFTTT";
					Debug.Log("[CHEAT]level 20 N "+(20+chapitre));
				}

				resetLvlN120 = false;
			}
			if(resetLvlH120){
				if(chapterNeedCheat<=ChaptersPerMode){
					Debug.Log("[CHEAT]reset 0 bestioles lvl "+(1+(20*(chapterNeedCheat-1)))+ " et "+(20+(20*(chapterNeedCheat-1)))+" en mode hard");
					// Hard levels are offset by ChaptersPerMode*20. With 6 chapters, hard chapter
					// 2 writes levels 141 and 160.
					prefLevelsStats[Instance.ChaptersPerMode*20 + 1 +(20*(chapterNeedCheat-1))]="FFTTT";
					Debug.Log("[CHEAT]level 1 H "+(Instance.ChaptersPerMode*20 + 1 +(20*(chapterNeedCheat-1))));
					prefLevelsStats[Instance.ChaptersPerMode*20 + 20+(20*(chapterNeedCheat-1))]="FFTTT";
					Debug.Log("[CHEAT]level 20 H "+(Instance.ChaptersPerMode*20 + 20+(20*(chapterNeedCheat-1))));
				}else{
					// The sum simplifies to (ChaptersPerMode+c-1)*20+4000, so chapter 8 with 6
					// chapters gives 4260.
					int chapitre = (2*ChaptersPerMode+(chapterNeedCheat-ChaptersPerMode)-1)*20+4000;
					Debug.Log("[CHEAT]reset 0 bestioles lvl "+(1+chapitre)+ " et "+(20+chapitre)+" en mode hard");
					prefLevelsStats[1+chapitre]="FFTTT";
					Debug.Log("[CHEAT]level 1 H "+(1+chapitre));
					prefLevelsStats[20+chapitre]="FFTTT";
					Debug.Log("[CHEAT]level 20 H "+(20+chapitre));
				}
				resetLvlH120 = false; 
			}
			if(resetLvlN){
				Debug.Log("[CHEAT]reset lvl du chapitre "+chapterNeedCheat +" en mode normal");
				for(int i=1;i<=20;i++){
					if(chapterNeedCheat<=ChaptersPerMode){
						prefLevelsStats[i+(20*(chapterNeedCheat-1))] = prefLevelsStats.defaultValue;
					}else{
						int chapitre = (ChaptersPerMode+(chapterNeedCheat-ChaptersPerMode)-1)*20+2000;
						prefLevelsStats[i+chapitre] = prefLevelsStats.defaultValue;
					}
				}
				resetLvlN = false; 
			}
			if(resetLvlH){
				Debug.Log("[CHEAT]reset lvl du chapitre "+chapterNeedCheat +" en mode hard");
				// i already includes the hard offset, so the extra-chapter index i + (c-1)*20 +
				// 4000 lands on the same base that resetLvlH120 uses.
				for(int i=Instance.ChaptersPerMode*20 + 1; i<=Instance.ChaptersPerMode*20  + 20;i++){
					if(chapterNeedCheat<=ChaptersPerMode){
						prefLevelsStats[i+(20*(chapterNeedCheat-1))] = prefLevelsStats.defaultValue;
					}else{
						int chapitre = (ChaptersPerMode+(chapterNeedCheat-ChaptersPerMode)-1)*20+4000;
						prefLevelsStats[i+chapitre] = prefLevelsStats.defaultValue;
					}
				}
				resetLvlH = false; 
			}
			if(completeLvlN){
				Debug.Log("[CHEAT]100% lvl du chapitre "+chapterNeedCheat +" en mode normal");
				for(int i=1;i<=20;i++){
					if(chapterNeedCheat<=ChaptersPerMode ){
						prefLevelsStats[i+(20*(chapterNeedCheat-1))] = "FTTTT";
					}else{
						int chapitre = (ChaptersPerMode+(chapterNeedCheat-ChaptersPerMode)-1)*20+2000;
						prefLevelsStats[i+chapitre] = "FTTTT";
					}
				}
				completeLvlN = false; 
			}
			if(completeLvlH){
				Debug.Log("[CHEAT]100% lvl du chapitre "+chapterNeedCheat +" en mode hard");
				for(int i=Instance.ChaptersPerMode*20 + 1; i<=Instance.ChaptersPerMode*20 + 20;i++){
					if(chapterNeedCheat<=ChaptersPerMode ){
						prefLevelsStats[i+(20*(chapterNeedCheat-1))] = "FTTTT";
					}else{
						int chapitre = (ChaptersPerMode+(chapterNeedCheat-ChaptersPerMode)-1)*20+4000;
						prefLevelsStats[i+chapitre] = "FTTTT";
					}
				}
				completeLvlH = false; 
			}
		}
		if(resetAll){
			Debug.Log("[CHEAT]Reset all levels");
			// One counter walks all four blocks in order: base normal, base hard, extra normal,
			// extra hard. Extra entries are remapped so the first extra normal level is
			// ChaptersPerMode*20+2001 and the first extra hard level is 2*ChaptersPerMode*20+4001,
			// matching Cheat's per-chapter formulas.
			for(int i=1;i<=(ChaptersPerMode+AdditionalChaptersPerMode)*20*2;i++){
				if(i>=1 && i<=ChaptersPerMode*20)
					prefLevelsStats [i] = prefLevelsStats.defaultValue;
				else if(i> ChaptersPerMode*20 && i<= (ChaptersPerMode*20)*2)
					prefLevelsStats [i] = prefLevelsStats.defaultValue;
				else if(i>(ChaptersPerMode*20)*2 && i<=((ChaptersPerMode*20)*2)+AdditionalChaptersPerMode*20)
					prefLevelsStats [i-((ChaptersPerMode*20)*2)+(ChaptersPerMode*20)+2000] = prefLevelsStats.defaultValue;
				else if(i>((ChaptersPerMode*20)*2)+AdditionalChaptersPerMode*20 && i<=(2*((ChaptersPerMode+AdditionalChaptersPerMode)*20)))
					prefLevelsStats[i-((ChaptersPerMode*20)*2+AdditionalChaptersPerMode*20)+(2*ChaptersPerMode*20)+4000] = prefLevelsStats.defaultValue;
					
			}
			// Also returns the last-chapter markers of both modes to their defaults.
			prefLastChapterN.val = prefLastChapterN.defaultValue;
			prefLastChapterH.val = prefLastChapterH.defaultValue;
			resetAll = false;
	}
}
}
