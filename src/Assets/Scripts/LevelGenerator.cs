/*
 * Builds a pipe-puzzle grid level from a seed, saved settings and mode flags, using a pool of
 * inactive pipe objects. InitVar fixes the seed, grid size and start/end cells, and InitCoord lays
 * out row-major grid coordinates. MakeLinks joins start, random deviation cells and end with
 * L-shaped paths, and CreaturesPosition may branch three more hidden cells off that path.
 * MakeLevel then places one pooled pipe per cell. ChangeTexture wires consecutive path cells as
 * children, picks pipes to rotate and initialises them all. Reset returns every pipe to the pool,
 * clears the shared lists and runs InitVar again.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Generate all Level pipe
/// </summary>
public class LevelGenerator : MonoBehaviour
{
	/// <summary>
	/// Set in Awake, so the most recently awoken generator is the one returned by Instance.
	/// </summary>
	private static LevelGenerator instance;

	#region Lists
	[Header ("Lists")]
	//List of all the content
	public List<GameObject> l_stock;
	/// <summary>
	/// Pool of inactive pipe objects (l_stock) and the pipes placed for the current level;
	/// MakeLevel moves objects from the end of the pool so that l_allPipes[i] is the pipe at
	/// l_coord[i].
	/// </summary>
	public List<GameObject> l_allPipes;
	/// <summary>
	/// Grid coordinates in row-major order, so the cell (x, y) sits at index y * x_pipes + x; every
	/// other index list refers to this list.
	/// </summary>
	public List<Vector2> l_coord;
	
	//List of all the pipes who are unconnected
	List<int> li_inactivesPipes;
	/// <summary>
	/// Cells still to be reached: start, deviations, end in InitCoord, emptied by MakeLinks, then
	/// refilled with one hidden cell per CreaturesPosition call.
	/// </summary>
	List<int> li_pipeNeedToConnect;
	/// <summary>
	/// Ordered path of cell indices, which may contain repeats; ChangeTexture links each entry to
	/// the one after it, so order matters.
	/// </summary>
	List<int> li_pipeConnected;
	/// <summary>
	/// Copy of start, deviation cells and end, kept after li_pipeNeedToConnect is consumed so
	/// MakeLevel can flag them.
	/// </summary>
	List<int> li_pipeKeyPassages;
	/// <summary>
	/// Distinct cells of the start-to-end path in first-visit order; start is first and end is
	/// last, which ChangeTexture relies on.
	/// </summary>
	public List<int> li_mainPassage;
	
	#endregion
	
	#region Level parammeters
	/// <summary>
	/// Only computed when SaveVar is absent; it caps i_deviations at the row count minus one.
	/// </summary>
	private int i_MaxDeviations;
	
	//Nombre de pipe.
	[Header ("Level parameters")]
	public int x_pipes;
	public int y_pipes;
	public int min_X_Pipes;
	public int max_X_Pipes;
	public int min_Y_Pipes;
	public int max_Y_Pipes;
	
	/// <summary>
	/// Number of hidden creature cells; CreaturesPosition recurses until this many are placed.
	/// </summary>
	private int i_fatPipe = 3;
	//Nbr de deviations
	public int i_deviations;
	
	/// <summary>
	/// Percentage of main-path pipes marked to rotate; 0 turns the rotation step off.
	/// </summary>
	public int i_numberPipeRotate;
	
	//Seed du level actuel
	public int randomSeed;
	/// <summary>
	/// Seed actually fed to Random for this level, as opposed to the inspector value randomSeed.
	/// </summary>
	public int current_randomSeed;
	
	public bool b_needCreatures;
	
	/// <summary>
	/// Awake reduces these three mode flags to exactly one set: normal wins over the others, and
	/// hard wins over arcade.
	/// </summary>
	public bool isNormalMode,isHardMode,isArcadeMode,CheatMode;
	#endregion
	
	#region Others
	[Header ("Other")]
	//Position de départ et de fin
	public Vector2 v2_startPoint;
	/// <summary>
	/// Start lies in column 0 and end in the last column; neither is chosen in arcade mode.
	/// </summary>
	public Vector2 v2_endPoint;
	
	//Position de départ et de fin de la liste
	private int i_startPoint, i_endPoint;
	/// <summary>
	/// Parent of placed pipes (t_level) and of pooled ones (t_stock).
	/// </summary>
	public Transform t_level;
	public Transform t_stock;
	
	public static LevelGenerator Instance {
		get {
			return instance; 
		}
	}
	#endregion
	
	private GameManager s_gameManager;
	
	// Use this for initialization
	void Awake () {
		// The lists are created here before InitVar or Reset can touch them.
		instance = this;
		
		//List init
		l_allPipes = new List<GameObject>();
		li_inactivesPipes = new List<int>();
		li_pipeNeedToConnect = new List<int>();
		li_pipeConnected = new List<int>();
		li_pipeKeyPassages = new List<int>();
		li_mainPassage = new List<int>();
		l_coord = new List<Vector2>();
		
		//Initialisation des variables
		if(SaveVar.Instance != null)
		{
			// Arcade levels never get creatures, and every other mode gets them.
			isArcadeMode = SaveVar.Instance.isArcadeMode;
			isNormalMode = SaveVar.Instance.isNormalMode;
			isHardMode = SaveVar.Instance.isHardMode;
			
			if(isArcadeMode)
			{
				b_needCreatures = false;
			}
			else
			{
				b_needCreatures = true;
			}
		}
		else
		{
			// With no SaveVar, the inspector flags are normalised: normal plus anything becomes
			// normal only, hard plus arcade becomes hard, and none becomes normal.
			if(isNormalMode && (isHardMode || isArcadeMode))
			{
				if(isHardMode)
				{
					isHardMode = false;
				}
				if(isArcadeMode)
				{
					isArcadeMode = false;	
				}
			}
			else if(!isNormalMode && isHardMode && isArcadeMode)
			{
				isArcadeMode = false;
			}
			else if(!isNormalMode && !isHardMode && !isArcadeMode)
			{
				isNormalMode = true;
			}
		}
		// Must be fetched before InitVar, which reads b_isFirstLaunch from it.
		s_gameManager = GetComponent<GameManager>();
		
		// Generation needs pooled pipes, so an empty pool or a disabled component skips setup
		// here.
		if(l_stock.Count != 0 && enabled)
			InitVar();
	}
	
	void Start () {
	}
	
	void Update()
	{
		if(Input.GetKeyDown(KeyCode.Space))
		{
			GameManager.Instance.NextLevel();
		}
	}
	
	/// <summary>
	/// Init all the variables according to the save value (if it exists)
	/// </summary>
	public void InitVar()
	{
		//Define the seed of the level
		if(SaveVar.Instance != null)
		{
			// Seed priority with SaveVar: a pending replay reuses the stored seed, else a nonzero
			// current level is the seed, else the engine's current seed is taken and saved as both
			// seed and level; arcade skips the first two.
			CheatMode = SaveVar.cheatMode;
			i_numberPipeRotate = SaveVar.Instance.numberPipeRotate;
			// The replay flag is cleared so the stored seed is reused only once.
			if(SaveVar.Instance.b_isReplay && !isArcadeMode)
			{
				current_randomSeed = SaveVar.Instance.current_RandomSeed;
				SaveVar.Instance.b_isReplay = false;
			}
			else if(SaveVar.Instance.currentLevel != 0 && !isArcadeMode)
			{
				current_randomSeed = SaveVar.Instance.currentLevel;
				SaveVar.Instance.current_RandomSeed = current_randomSeed;
			}
			else
			{
				current_randomSeed = Random.seed;
				SaveVar.Instance.current_RandomSeed = current_randomSeed;
				SaveVar.Instance.currentLevel = current_randomSeed;
			}
			// Reseeding makes every later Random.Range call in generation repeat for the same
			// seed.
			Random.seed = current_randomSeed;
		}
		else
		{
			// An inspector seed of 0 means "no fixed seed", so the engine's current seed is kept.
			if(randomSeed != 0)
			{
				current_randomSeed = randomSeed;
			}
			else
			{
				current_randomSeed = Random.seed;
			}
			Random.seed = current_randomSeed;
		}
		
		//Define the size of the level
		if(SaveVar.Instance != null)
		{
			// Saved sizes are taken as they are, without the clamping done in the else branch.
			x_pipes = SaveVar.Instance.xPipes;
			y_pipes = SaveVar.Instance.yPipes;
			min_X_Pipes = SaveVar.Instance.min_X_Pipes;
			max_X_Pipes = SaveVar.Instance.max_X_Pipes;
			min_Y_Pipes = SaveVar.Instance.min_Y_Pipes;
			max_Y_Pipes = SaveVar.Instance.max_Y_Pipes;
			i_deviations = SaveVar.Instance.deviations;
		}
		else
		{
			// x is clamped to [min_X_Pipes, max_X_Pipes] first, because max_Y_Pipes depends on the
			// clamped x.
			if (x_pipes < min_X_Pipes)
				x_pipes = min_X_Pipes;
			
			else if(x_pipes > max_X_Pipes)
				x_pipes = max_X_Pipes;
			
			// Example: min_X_Pipes 4 gives min_Y_Pipes 4 + 2 - 1 = 5; x_pipes 6 and max_X_Pipes 9
			// give max_Y_Pipes 6 + 4 = 10.
			min_Y_Pipes = min_X_Pipes + min_X_Pipes/2 - 1;
			max_Y_Pipes = x_pipes + (max_X_Pipes - 1)/2;
				
			if (y_pipes < min_Y_Pipes)
				y_pipes = min_Y_Pipes;
			
			else if(y_pipes > max_Y_Pipes)
				y_pipes = max_Y_Pipes;
			
			i_MaxDeviations = y_pipes - 1;
			
			//Le nombre de deviations ne peut dépasser (nombre de ligne - 1)
			if (i_deviations > i_MaxDeviations)
				i_deviations = i_MaxDeviations;
		}
		
		// The integer Random.Range excludes its upper bound, so rows run from 0 to y_pipes - 1.
		if(!isArcadeMode)
		{
			//Choose the start and end position (on the first and last column)
			v2_startPoint = new Vector2(0, Random.Range(0, y_pipes));
			v2_endPoint = new Vector2(x_pipes - 1, Random.Range(0, y_pipes));
		}
		// GameManager.Init runs only on the first launch; later levels reach InitVar through
		// Reset.
		if(s_gameManager.b_isFirstLaunch)
		{
			s_gameManager.Init();
		}
	}
	
	/// <summary>
	/// Find the index in the list of each start and end position
	/// and add the value to the list of inactives pipes
	/// </summary>
	public void InitCoord()
	{		
		// Cells are numbered by row then column; start and end get their indices recorded, and
		// every other cell becomes free.
		if(!isArcadeMode)
		{
			for(int i=0;i<y_pipes;i++)
			{
				for(int x=0;x<x_pipes;x++)
				{
					Vector2 coord = new Vector2(x, i);
					l_coord.Add(coord);
					if(coord == v2_startPoint)
					{
						i_startPoint = l_coord.Count - 1;
					}
					else if(coord == v2_endPoint)
					{
						i_endPoint = l_coord.Count - 1;
					}
					else
	                {
						li_inactivesPipes.Add(l_coord.Count - 1);
					}
				}
			}
			
			//Add the start and end position in the list
			li_pipeNeedToConnect.Add(i_startPoint);
			// Each deviation copies the last element (end) one slot further and writes a random
			// free cell over the old end slot, so end stays last; for two deviations [s, e]
			// becomes [s, d1, e] and then [s, d1, d2, e].
			li_pipeNeedToConnect.Add(i_endPoint);
			
			//Choose a random location for the others point
			if(i_deviations != 0)
			{
				for(int i=0;i<i_deviations;i++)
				{
					// Needs at least one free cell for each deviation; the chosen cell is removed
					// so it cannot be drawn twice.
					int index =  Random.Range(0, li_inactivesPipes.Count);
					li_pipeNeedToConnect.Add(li_pipeNeedToConnect[li_pipeNeedToConnect.Count - 1]);
					li_pipeNeedToConnect[li_pipeNeedToConnect.Count - 2] = li_inactivesPipes[index];
					li_inactivesPipes.RemoveAt(index);
				}
			}
			
			// Copied before MakeLinks empties li_pipeNeedToConnect.
			for(int i=0; i<li_pipeNeedToConnect.Count;i++)
			{
				li_pipeKeyPassages.Add(li_pipeNeedToConnect[i]);
			}
			
			MakeLinks();
		}
		else
		{
			// Arcade mode makes every cell free and draws no path, going straight to placement.
			for(int i=0;i<y_pipes;i++)
			{
				for(int x=0;x<x_pipes;x++)
				{
					Vector2 coord = new Vector2(x, i);
					l_coord.Add(coord);
					li_inactivesPipes.Add(l_coord.Count - 1);
				}
			}
			MakeLevel();
		}
	}
	
	/// <summary>
	/// Links all the differents pipe between, by the smallest paths
	/// </summary>
	void MakeLinks()
	{
		//A chaque défient on regarde dans la liste pour connecter la pipe la plus proche
		int i_last = i_startPoint;
		// Start begins the path; removing index 0 leaves the deviations followed by end.
		li_pipeConnected.Add(i_last);
		li_pipeNeedToConnect.RemoveAt(0);
		
		
		// There are deviations + 1 hops; each removes one target, so the list is empty afterwards
		// and CreaturesPosition can index its own additions from 0.
		for(int i=0;i<i_deviations + 1;i++)
		{
			float f_distance = 0;
			int i_chooseBetween = 0;
			
			// Deviations are visited greedily, nearest to the current cell first, and end (the
			// last element) is excluded until the final hop.
			if(i < i_deviations)
			{
				//Choose the nearest point
				for(int j=0;j<li_pipeNeedToConnect.Count-1;j++)
				{
					float temp = Vector2.Distance(l_coord[i_last], l_coord[li_pipeNeedToConnect[j]]);
					// A distance of 0 marks "no candidate yet"; targets are distinct from the
					// current cell, so real distances are positive.
					if(f_distance == 0)
					{
						f_distance = temp;
						i_chooseBetween = j;
					}
					else if(f_distance > temp)
					{
						f_distance = temp;
						i_chooseBetween = j;
					}
				}
			}
			else
			{
				// The last hop always goes to end.
				float temp = Vector2.Distance(l_coord[i_last], l_coord[li_pipeNeedToConnect[li_pipeNeedToConnect.Count-1]]);
				f_distance = temp;
				i_chooseBetween = li_pipeNeedToConnect.Count-1;
			}
			
			
			
			//Comble les trous sur les connection horizontales / diagonales / verticales
			
			int i_Xdistance = (int)Mathf.Abs(l_coord[i_last].x - l_coord[li_pipeNeedToConnect[i_chooseBetween]].x);
			// The operators are the direction signs (+1 or -1) from the current cell toward the
			// target; when a distance is 0 its operator is unused, since the matching loop runs no
			// times.
			int i_Xoperateur = (int)(( l_coord[i_last].x - l_coord[li_pipeNeedToConnect[i_chooseBetween]].x)/(i_Xdistance * -1));
			
			int i_Ydistance = (int)Mathf.Abs(l_coord[i_last].y - l_coord[li_pipeNeedToConnect[i_chooseBetween]].y);
			int i_Yoperateur = (int)((l_coord[i_last].y - l_coord[li_pipeNeedToConnect[i_chooseBetween]].y)/(i_Ydistance * -1));
			
			
			//Test is Xdistance = 0
			int i_cornerStep = 1;
			// The path goes vertically along the current column and then horizontally along the
			// target row. With a horizontal leg the vertical leg reaches the corner cell; without
			// one it stops before the target. Example: from (0,1) to (3,4) the cells added are
			// (0,2), (0,3), (0,4), (1,4), (2,4) and then (3,4).
			if(i_Xdistance == 0)
			{
				i_cornerStep = 0;
			}
			
			//Add vertical link between pipe ( ↑↓)
			for(int k=1;k<i_Ydistance + i_cornerStep;k++)
			{
				// Each coordinate is found by a full scan of l_coord and its index is appended.
				Vector2 newCoord = new Vector2(l_coord[i_last].x,l_coord[i_last].y + k * i_Yoperateur);
				for(int l=0;l<l_coord.Count;l++)
				{
					if(l_coord[l] == newCoord)
					{
						li_pipeConnected.Add(l);
					}
				}
			}
			
			//Add horizontal link between pipe ( ← → )
			for(int k=1;k<i_Xdistance;k++)
			{
				Vector2 newCoord = new Vector2(l_coord[i_last].x + k * i_Xoperateur, l_coord[li_pipeNeedToConnect[i_chooseBetween]].y);
				for(int l=0;l<l_coord.Count;l++)
				{
					if(l_coord[l] == newCoord)
					{
						li_pipeConnected.Add(l);
					}
				}
			}
			
			// The target becomes the next hop's origin and is consumed.
			i_last = li_pipeNeedToConnect[i_chooseBetween];
			li_pipeConnected.Add(li_pipeNeedToConnect[i_chooseBetween]);
			li_pipeNeedToConnect.RemoveAt(i_chooseBetween);
		}
		
		//Remove the linked pipe to the list of unlinked pipe
		
		for(int i=0;i<li_pipeConnected.Count;i++)
		{
			bool found = false;
			int i_index = 0;
			// Inactive indices are unique, so at most one match exists; repeats in the path find
			// nothing the second time.
			for(int j=0;j<li_inactivesPipes.Count;j++)
			{
				if(li_inactivesPipes[j] == li_pipeConnected[i])
				{
					found = true;
					i_index = j;
				}
			}
			if(found)
			{
				li_inactivesPipes.RemoveAt(i_index);
			}
		}
		
			if(!isArcadeMode && !CheatMode)
			{
				// Builds li_mainPassage with duplicates removed, before any creature branches are
				// added to li_pipeConnected.
				for(int i = 0; i < li_pipeConnected.Count;i++)
				{
					bool isExist = true;
					for(int j = 0; j < li_mainPassage.Count; j++)
					{
						if(li_pipeConnected[i] == li_mainPassage[j])
						{
							isExist = false;
						}
					}
					if(isExist)
					{
						li_mainPassage.Add(li_pipeConnected[i]);
					}
				}
			}
		
		// Both branches end in MakeLevel; creatures only add cells to the path first.
		if(b_needCreatures)
		{
			CreaturesPosition(0);
		}
		else
		{
			MakeLevel();
		}
	}
	
	/// <summary>
	/// Hides one creature cell at a random free cell and joins it to the nearest cell already on
	/// the path with an L-shaped branch, then recurses; call number currentFatNum reads its cell at
	/// that same index because li_pipeNeedToConnect starts empty. It needs a free cell on each
	/// call, and after the third call (i_fatPipe) it calls MakeLevel.
	/// </summary>
	void CreaturesPosition(int currentFatNum)
	{
		//On met les points speciaux
		int i_randomHidePoint = Random.Range(0, li_inactivesPipes.Count);
		int i_currentHidePoint = li_inactivesPipes[i_randomHidePoint];
		
		li_pipeNeedToConnect.Add(i_currentHidePoint);
		li_inactivesPipes.RemoveAt(i_randomHidePoint);
		float f_distance = 0;
		int i_chooseBetween = 0;
		//Relié la pipe la plus proche a la InfinityPipe la plus proche
		for(int j=0;j<li_pipeConnected.Count;j++)
		{
			float temp = Vector2.Distance(l_coord[li_pipeNeedToConnect[currentFatNum]], l_coord[li_pipeConnected[j]]);
			if(f_distance == 0)
			{
				f_distance = temp;
				i_chooseBetween = j;
			}
			else if(f_distance > temp)
			{
				f_distance = temp;
				i_chooseBetween = j;
			}
		}
		
		// Re-appending the anchor makes the path sequence jump back to it, so ChangeTexture links
		// the anchor to the branch and not the previous tail to the branch.
		li_pipeConnected.Add(li_pipeConnected[i_chooseBetween]);
		
		//Comble les trous sur les connection horizontales / diagonales / verticales
		
		int i_Xdistance = (int)Mathf.Abs(l_coord[i_currentHidePoint].x - l_coord[li_pipeConnected[i_chooseBetween]].x);
		// Here the signs point from the anchor toward the hidden cell, because the branch is drawn
		// starting at the anchor.
		int i_Xoperateur = (int)((l_coord[li_pipeConnected[i_chooseBetween]].x - l_coord[i_currentHidePoint].x)/(i_Xdistance * -1));
		
		
		int i_Ydistance = (int)Mathf.Abs(l_coord[i_currentHidePoint].y - l_coord[li_pipeConnected[i_chooseBetween]].y);
		int i_Yoperateur = (int)((l_coord[li_pipeConnected[i_chooseBetween]].y - l_coord[i_currentHidePoint].y)/(i_Ydistance * -1));
		
		
		//Test is Xdistance = 0
		int i_cornerStep = 1;
		if(i_Xdistance == 0)
		{
			i_cornerStep = 0;
		}
		
		//Add vertical link between pipe ( ↑↓)
		for(int k=1;k<i_Ydistance + i_cornerStep;k++)
		{
			// Vertical leg along the anchor's column, then horizontal leg along the hidden cell's
			// row, the same shape as in MakeLinks.
			Vector2 newCoord = new Vector2(l_coord[li_pipeConnected[i_chooseBetween]].x,l_coord[li_pipeConnected[i_chooseBetween]].y + k * i_Yoperateur);
			for(int l=0;l<l_coord.Count;l++)
			{
				if(l_coord[l] == newCoord)
				{
					li_pipeConnected.Add(l);
				}
			}
		}
		
		//Add horizontal link between pipe ( ← → )
		for(int k=1;k<i_Xdistance;k++)
		{
			Vector2 newCoord = new Vector2(l_coord[li_pipeConnected[i_chooseBetween]].x + k * i_Xoperateur, l_coord[i_currentHidePoint].y);
			for(int l=0;l<l_coord.Count;l++)
			{
				if(l_coord[l] == newCoord)
				{
					li_pipeConnected.Add(l);
				}
			}
		}
		
		//Remove this pipe to the list (it's free now)
		for(int i=0;i<li_pipeConnected.Count;i++)
		{
			bool found = false;
			int i_index = 0;
			for(int j=0;j<li_inactivesPipes.Count;j++)
			{
				if(li_inactivesPipes[j] == li_pipeConnected[i])
				{
					found = true;
					i_index = j;
				}
			}
			if(found)
			{
				li_inactivesPipes.RemoveAt(i_index);
			}
		}
		
		// The hidden cell closes the branch; it was already removed from the free list when drawn.
		li_pipeConnected.Add(i_currentHidePoint);
		
		// Example with i_fatPipe 3: calls 0 and 1 recurse, and call 2 builds the level.
		if(currentFatNum < i_fatPipe - 1)
		{
			currentFatNum++;
			CreaturesPosition(currentFatNum);
		}
		else
		{
			MakeLevel();
		}
	}
	
	/// <summary>
	/// Create the level by getting the pipes in the stock list who are unlinked
	/// add setting the position and name. 
	/// set the start and end pipe
	/// Then launch the change texture for all the pipes
	/// </summary>
	void MakeLevel()
	{
		// Takes pipes from the end of the pool, one per cell, so the pool must hold at least
		// l_coord.Count objects.
		if(!isArcadeMode)
		{
			for(int i=0;i<l_coord.Count;i++)
			{
				GameObject newPipe = l_stock[l_stock.Count-1];
				
				newPipe.SetActive(true);
				newPipe.transform.parent = t_level;
				newPipe.transform.localPosition = new Vector3(l_coord[i].x, l_coord[i].y,0);
				// The name gives the index and then the 1-based row and column, so cell (2,0) at
				// index 2 becomes "[2]-1_3-pipe".
				newPipe.name = "["+i+"]"+"-"+(l_coord[i].y+1)+"_"+(l_coord[i].x+1)+"-pipe";
				//Init variable for linking pipes
				for(int j=0;j<li_pipeConnected.Count;j++)
				{
					if(i == li_pipeConnected[j])
					{							
						newPipe.GetComponent<PipeScript>().b_TestIsConnected = true;
					}
				}
				
				//Int variable for start,end and link position
				for(int j=0;j<li_pipeKeyPassages.Count;j++)
				{
					if(i == li_pipeKeyPassages[j])
					{
						// Only key-passage cells can become start or end, and GameManager gets
						// direct references to these two pipes.
						if(i == i_startPoint)
						{
							newPipe.name += "(start)";
							newPipe.GetComponent<PipeScript>().b_TestIsConnected = true;
							newPipe.GetComponent<PipeScript>().b_isStartPipe = true;
							GameManager.Instance.s_startPipe = newPipe.GetComponent<PipeScript>();
						}
						else if(i == i_endPoint)
						{
							newPipe.name += "(end)";
							newPipe.GetComponent<PipeScript>().b_TestIsConnected = true;
							newPipe.GetComponent<PipeScript>().b_isEndPipe = true;
							GameManager.Instance.s_endPipe = newPipe.GetComponent<PipeScript>();
						}
						else
						{
							newPipe.GetComponent<PipeScript>().b_TestIsConnected = true;
						}
					}
				}
				
				// Appending in cell order keeps l_allPipes aligned with l_coord indices.
				l_stock.RemoveAt(l_stock.Count-1);
				l_allPipes.Add(newPipe);
			}
		}
		else
		{
			for(int i=0;i<l_coord.Count;i++)
			{
				GameObject newPipe = l_stock[l_stock.Count-1];
				
				newPipe.SetActive(true);
				newPipe.transform.parent = t_level;
				newPipe.transform.localPosition = new Vector3(l_coord[i].x, l_coord[i].y,0);
				newPipe.name = "["+i+"]"+"-"+(l_coord[i].y+1)+"_"+(l_coord[i].x+1)+"-pipe";
				
				//Int variable for start,end and link position
				if(l_coord[i].x == 0)
				{
					// Arcade has no single path: every pipe in column 0 is a start and every pipe
					// in the last column is an end.
					newPipe.name += "(start)";
					newPipe.GetComponent<PipeScript>().b_isStartPipe = true;
					GameManager.Instance.l_startPipe.Add(newPipe.GetComponent<PipeScript>());
				}
				else if(l_coord[i].x == x_pipes - 1)
				{
					newPipe.name += "(end)";
					newPipe.GetComponent<PipeScript>().b_isEndPipe = true;
					GameManager.Instance.l_endPipe.Add(newPipe.GetComponent<PipeScript>());
				}
				
				l_stock.RemoveAt(l_stock.Count-1);
				l_allPipes.Add(newPipe);
			}
		}
		
		// Needs l_allPipes complete, because it indexes pipes by cell index.
		ChangeTexture();
	}
	
	void ChangeTexture()
	{
		for(int i=0;i<l_allPipes.Count;i++)
		{
			//Check if this pipeScript has been connected
			if(l_allPipes[i].GetComponent<PipeScript>().b_TestIsConnected )
			{	
				//set all the childs to each pipe (cf below)
				for(int j=0;j<li_pipeConnected.Count;j++)
				{
					/*
					 * This part calculate the connection between
					 * all the pipe. 
					 */

				
					if(j < li_pipeConnected.Count - 1)
					{
						// For each consecutive pair in the path, the next pipe goes into the first
						// empty child slot of the current pipe, unless an earlier slot already
						// holds it; with four slots, a fifth distinct neighbour is dropped. The
						// duplicate checks mean that repeating this pass once per connected pipe
						// adds nothing new.
						if(l_allPipes[li_pipeConnected[j]].GetComponent<PipeScript>().go_child[0] == null)
						{
							l_allPipes[li_pipeConnected[j]].GetComponent<PipeScript>().go_child[0] = l_allPipes[li_pipeConnected[j+1]];
						}
						else if(l_allPipes[li_pipeConnected[j]].GetComponent<PipeScript>().go_child[0] != null &&  l_allPipes[li_pipeConnected[j]].GetComponent<PipeScript>().go_child[1] == null)
						{
							if(l_allPipes[li_pipeConnected[j]].GetComponent<PipeScript>().go_child[0] != l_allPipes[li_pipeConnected[j+1]])
							{
								l_allPipes[li_pipeConnected[j]].GetComponent<PipeScript>().go_child[1] = l_allPipes[li_pipeConnected[j+1]];
							}
						}
						else if( l_allPipes[li_pipeConnected[j]].GetComponent<PipeScript>().go_child[0] != null &&  l_allPipes[li_pipeConnected[j]].GetComponent<PipeScript>().go_child[1] != null &&  l_allPipes[li_pipeConnected[j]].GetComponent<PipeScript>().go_child[2] == null)
						{
							if( l_allPipes[li_pipeConnected[j]].GetComponent<PipeScript>().go_child[0] != l_allPipes[li_pipeConnected[j+1]] && l_allPipes[li_pipeConnected[j]].GetComponent<PipeScript>().go_child[1] != l_allPipes[li_pipeConnected[j+1]])
							{
								l_allPipes[li_pipeConnected[j]].GetComponent<PipeScript>().go_child[2] = l_allPipes[li_pipeConnected[j+1]];
							}
						}
						else if(l_allPipes[li_pipeConnected[j]].GetComponent<PipeScript>().go_child[0] != null &&  l_allPipes[li_pipeConnected[j]].GetComponent<PipeScript>().go_child[1] != null &&  l_allPipes[li_pipeConnected[j]].GetComponent<PipeScript>().go_child[2] != null &&  l_allPipes[li_pipeConnected[j]].GetComponent<PipeScript>().go_child[3] == null)
						{
							if(l_allPipes[li_pipeConnected[j]].GetComponent<PipeScript>().go_child[0] != l_allPipes[li_pipeConnected[j+1]] && l_allPipes[li_pipeConnected[j]].GetComponent<PipeScript>().go_child[1] != l_allPipes[li_pipeConnected[j+1]] && l_allPipes[li_pipeConnected[j]].GetComponent<PipeScript>().go_child[2] != l_allPipes[li_pipeConnected[j+1]])
							{
								l_allPipes[li_pipeConnected[j]].GetComponent<PipeScript>().go_child[3] = l_allPipes[li_pipeConnected[j+1]];
							}
						}	
					}				
				}
				
				for(int j=0;j<li_pipeNeedToConnect.Count;j++)
				{
					// After creature placement this list holds the hidden cells, which become fat
					// pipes containing creatures; otherwise it is empty.
					if(!l_allPipes[li_pipeNeedToConnect[j]].GetComponent<PipeScript>().b_isFatPipe)
					{
						l_allPipes[li_pipeNeedToConnect[j]].GetComponent<PipeScript>().b_isFatPipe = true;
						l_allPipes[li_pipeNeedToConnect[j]].GetComponent<PipeScript>().b_containCreature = true;
					}
				}
			}
		}
		
		if(!CheatMode && i_numberPipeRotate != 0 && !isArcadeMode)
		{
			// Integer percentage of the main path with a minimum of 1, so 30 percent of 20 cells
			// gives 6 pipes to rotate.
			int nbrPipeInBest = (i_numberPipeRotate * li_mainPassage.Count) / 100;
			
			if(nbrPipeInBest == 0)
				nbrPipeInBest = 1;
			
			for(int i = 0; i < nbrPipeInBest; i++)
			{
				int randomIndex = 0;
				// The first pick is the start (index 0); after that removal, index Count - 1 is
				// the end, so both are always rotated before the random picks.
				if(i == 0)
				{
					randomIndex = 0;
				}
				else if(i == 1)
				{
					randomIndex = li_mainPassage.Count - 1;
				}
				else
				{
					randomIndex = Random.Range(0,li_mainPassage.Count);	
				}
				l_allPipes[li_mainPassage[randomIndex]].GetComponent<PipeScript>().needToRotate = true;
				
				li_mainPassage.RemoveAt(randomIndex);
			}
			
			// Main-path pipes not picked for rotation are locked in place.
			for(int i = 0; i < li_mainPassage.Count; i++)
			{
				l_allPipes[li_mainPassage[i]].GetComponent<PipeScript>().dontMove = true;
			}
		}
		
		//Init the texture of the pipe
		for(int j=0;j<l_allPipes.Count;j++)
		{
			// Runs after every flag and child link is set, since Init reads them to build each
			// pipe's state.
			l_allPipes[j].GetComponent<PipeScript>().Init();
		}
	}
	
	/// <summary>
	/// Reset all var when going to the next level
	/// </summary>
	public void Reset()
	{
		GameManager.Instance.TutoRotate.SetActive(false);
		GameManager.Instance.s_pausePanel.panelTuto.GetComponent<TutoPanel>().Reset();
		// Pipes go back to the pool in placement order, so the next MakeLevel takes them in
		// reverse.
		for(int i = 0; i < l_allPipes.Count; i++)
		{
			l_allPipes[i].transform.parent = t_stock;
			l_allPipes[i].transform.localPosition = Vector3.zero;
			l_stock.Add(l_allPipes[i]);
			l_allPipes[i].GetComponent<PipeScript>().Reset();
			l_allPipes[i].SetActive(false);
		}
		
		// Same flag normalisation as in Awake, without the "none set" case.
		if(isNormalMode && (isHardMode || isArcadeMode))
		{
			if(isHardMode)
			{
				isHardMode = false;
			}
			if(isArcadeMode)
			{
				isArcadeMode = false;	
			}
		}
		else if(!isNormalMode && isHardMode && isArcadeMode)
		{
			isArcadeMode = false;
		}
		
		l_allPipes.Clear();
		li_inactivesPipes.Clear();
		li_pipeNeedToConnect.Clear();
		li_pipeConnected.Clear();
		li_pipeKeyPassages.Clear();
		l_coord.Clear();
		li_mainPassage.Clear();
		
		// Clearing randomSeed makes the next InitVar without SaveVar take the engine's current
		// seed instead of repeating the inspector seed.
		i_startPoint = i_endPoint = randomSeed = 0;
		
		GameManager.Instance.Reset();
		// Rebuilds settings for the next level; GameManager.Reset runs first so its state is
		// cleared before InitVar uses it.
		InitVar();
	}
}
