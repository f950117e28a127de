/*
 * Tracks which of a pipe tile's four sides are open, whether they meet open sides of neighbouring
 * pipes or the objects on layers 9 and 11, and fills the pipe once water reaches it. Init sets the
 * base openings from the object's name and raycasts once for neighbours. After each turn,
 * Pipe_Rotation calls MajAngle, which rotates the openings by the tile's z angle and runs
 * DetectLinks to update link flags on this pipe and on its neighbours. Update polls go_parent's
 * EnergyBar; once it is full, GoWater fills this pipe's bar and updates the GameManager counters.
 * Side indices are 0 left, 1 up, 2 right, 3 down.
 */
using UnityEngine;
using System.Collections;
using EnergyBarToolkit;

public class Pipe_Detection : MonoBehaviour {

	[HideInInspector]
	public int i_angle;
	/// <summary>
	/// Z angle truncated to an int and snapped in MajAngle, e.g. 269 becomes 270.
	/// </summary>
	private int i_pipeRota;

	/// <summary>
	/// Openings before rotation, one per side in the order left, up, right, down, where 1 means
	/// open; filled by Init from the object name.
	/// </summary>
	public int[] i_initPipeNodePos;
	/// <summary>
	/// Openings after applying the current z rotation; all zero while b_isBlocked.
	/// </summary>
	public int[] i_currentPipeNodePos;

	/// <summary>
	/// Neighbour per side from the raycasts in DetectVoisin: the Pipe_Detection object under a
	/// layer-8 hit, or the hit object itself on layers 9 and 11; null where nothing was hit.
	/// </summary>
	public GameObject[] go_voisins;
	/// <summary>
	/// True on a side when this pipe and the neighbour there are open toward each other; written by
	/// the DetectLinks of either pipe.
	/// </summary>
	public bool[] b_isLinked;
	public bool b_isNextToValve;
	public bool b_isNextToEnd;
	/// <summary>
	/// When several sides face layer-9 neighbours, the side checked last in DetectLinks decides
	/// this value.
	/// </summary>
	public bool b_isConnectToValve;
	public bool b_isConnectToEnd;

	[HideInInspector]
	public bool b_isChecked;

	public GameObject go_OK;

	[HideInInspector]
	public GameObject go_parent;
	/// <summary>
	/// Parent transform carrying the Pipe_Rotation whose b_isRotate is cleared after each update.
	/// </summary>
	private Transform t_pipeHolder;

	public bool b_isEBT;
	/// <summary>
	/// Only assigned when a FilledRenderer3D is present; GoWater writes to it.
	/// </summary>
	private EnergyBar s_EB;

	/// <summary>
	/// While true, Update waits for go_parent's bar to be full; GoWater clears it, so the pipe
	/// fills once.
	/// </summary>
	public bool b_canWater;
	[HideInInspector]
	public bool b_containCreature;
	public bool b_isBlocked;

	// Use this for initialization
	void Start () {
	
	}

	/// <summary>
	/// Must run before MajAngle, because it allocates the four-side arrays that MajAngle and
	/// DetectLinks index; neighbours are found here once and never searched again.
	/// </summary>
	public void Init(){
		Debug.Log ("fucking Init()");
		if((GetComponent<FilledRenderer3D>() != null)){
			b_isEBT = true;
			s_EB = GetComponent<EnergyBar>();
		}
		go_OK.SetActive (false);
		t_pipeHolder = transform.parent;
		i_initPipeNodePos = new int[4];
		i_currentPipeNodePos = new int[4];
		b_isLinked = new bool[4];
		go_voisins = new GameObject[4];

		// Any other name leaves every side closed (all zeros). Example: pipe_straight {0,1,0,1} is
		// open up and down.
		switch (name) {
		case "pipe_straight":
			i_initPipeNodePos [0] = 0;
			i_initPipeNodePos [1] = 1;
			i_initPipeNodePos [2] = 0;
			i_initPipeNodePos [3] = 1;
			break;
		case "pipe_curve":
			i_initPipeNodePos [0] = 1;
			i_initPipeNodePos [1] = 0;
			i_initPipeNodePos [2] = 0;
			i_initPipeNodePos [3] = 1;
			break;
		case "pipe_cross":
			i_initPipeNodePos [0] = 1;
			i_initPipeNodePos [1] = 1;
			i_initPipeNodePos [2] = 0;
			i_initPipeNodePos [3] = 1;
			break;
		case "pipe_fat":
			i_initPipeNodePos [0] = 1;
			i_initPipeNodePos [1] = 0;
			i_initPipeNodePos [2] = 1;
			i_initPipeNodePos [3] = 0;
			break;
		case "pipe_fatCurve":
			i_initPipeNodePos [0] = 0;
			i_initPipeNodePos [1] = 1;
			i_initPipeNodePos [2] = 1;
			i_initPipeNodePos [3] = 0;
			break;
		case "pipe_fatCross":
			i_initPipeNodePos [0] = 1;
			i_initPipeNodePos [1] = 1;
			i_initPipeNodePos [2] = 1;
			i_initPipeNodePos [3] = 0;
			break;
		}

		DetectVoisin ();
	}
	
	// Update is called once per frame
	void Update () {
		// Starts a new delay every frame while this holds. WaterDelay rechecks b_canWater, and the
		// first GoWater clears it, so the pipe fills only once.
		if (b_canWater && go_parent.GetComponent<FilledRenderer3D>() != null
			&& go_parent.GetComponent<EnergyBar>().valueCurrent == 100){
			// The delay equals the bar's fill time, 1 / effectSmoothChangeSpeed; with a speed of 2
			// it waits 0.5 s.
			StartCoroutine(WaterDelay(1f / go_parent.GetComponent<FilledRenderer3D>().effectSmoothChangeSpeed));
		}
	}

	/// <summary>
	/// Called by Pipe_Rotation after a turn ends or is undone; derives the current openings from
	/// the z angle, then refreshes the links.
	/// </summary>
	public void MajAngle(){
		i_pipeRota = (int)transform.eulerAngles.z;
		// eulerAngles can come back just under a multiple of 90, so truncation gives 269 or 359;
		// adding 1 gives 270, and 359 wraps to 0 through % 360.
		if(i_pipeRota%10 == 9){
			i_pipeRota = (i_pipeRota + 1) % 360;
		}
		if (!b_isBlocked) {
			// Each quarter turn shifts the openings by one index. Example: pipe_straight {0,1,0,1}
			// at 90 becomes {1,0,1,0}, open left and right. An angle outside these four cases
			// leaves the previous openings in place.
			switch (i_pipeRota) {
			case 0:
				i_currentPipeNodePos [0] = i_initPipeNodePos [0];
				i_currentPipeNodePos [1] = i_initPipeNodePos [1];
				i_currentPipeNodePos [2] = i_initPipeNodePos [2];
				i_currentPipeNodePos [3] = i_initPipeNodePos [3];
				i_angle = 0;
				break;
			case 270:
				i_currentPipeNodePos [0] = i_initPipeNodePos [3];
				i_currentPipeNodePos [1] = i_initPipeNodePos [0];
				i_currentPipeNodePos [2] = i_initPipeNodePos [1];
				i_currentPipeNodePos [3] = i_initPipeNodePos [2];
				i_angle = 1;
				break;
			case 180:
				i_currentPipeNodePos [0] = i_initPipeNodePos [2];
				i_currentPipeNodePos [1] = i_initPipeNodePos [3];
				i_currentPipeNodePos [2] = i_initPipeNodePos [0];
				i_currentPipeNodePos [3] = i_initPipeNodePos [1];
				i_angle = 2;
				break;
			case 90:
				i_currentPipeNodePos [0] = i_initPipeNodePos [1];
				i_currentPipeNodePos [1] = i_initPipeNodePos [2];
				i_currentPipeNodePos [2] = i_initPipeNodePos [3];
				i_currentPipeNodePos [3] = i_initPipeNodePos [0];
				i_angle = 3;
				break;
			}
			DetectLinks ();
		} else {
			// A blocked pipe has no open side, so later neighbour checks find no link here.
			// DetectLinks is skipped, so the holder's b_isRotate must be cleared in this branch
			// instead.
			i_currentPipeNodePos [0] = 0;
			i_currentPipeNodePos [1] = 0;
			i_currentPipeNodePos [2] = 0;
			i_currentPipeNodePos [3] = 0;
			t_pipeHolder.GetComponent<Pipe_Rotation> ().b_isRotate = false;
		}
	}

	/// <summary>
	/// Casts a 2-unit ray from the centre in each of the four directions against layers 8, 9 and 11
	/// only; the first hit in each direction becomes that side's neighbour.
	/// </summary>
	private void DetectVoisin(){
		RaycastHit hit;
		int layerMask = (1<<9)|(1<<8)|(1<<11);
		if(Physics.Raycast(transform.position, -Vector3.right, out hit, 2f, layerMask)){
			if(hit.transform.gameObject.layer == 8){
				// A layer-8 hit yields the object holding Pipe_Detection on it or its children;
				// this is what DetectLinks later reads.
				go_voisins[0] = hit.transform.GetComponentInChildren<Pipe_Detection>().gameObject;
			}

			if(hit.transform.gameObject.layer == 9){
				// Update watches go_parent's EnergyBar; if several directions hit layer 9, the
				// last one cast wins.
				go_parent = hit.transform.gameObject;
				go_voisins[0] = hit.transform.gameObject;
				b_isNextToValve = true;
			}

			if(hit.transform.gameObject.layer == 11){
				go_voisins[0] = hit.transform.gameObject;
				b_isNextToEnd = true;
			}
		}

		if(Physics.Raycast(transform.position, Vector3.up, out hit, 2f, layerMask)){
			if(hit.transform.gameObject.layer == 8){
				go_voisins[1] = hit.transform.GetComponentInChildren<Pipe_Detection>().gameObject;
			}

			if(hit.transform.gameObject.layer == 9){
				go_parent = hit.transform.gameObject;
				go_voisins[1] = hit.transform.gameObject;
				b_isNextToValve = true;
			}

			if(hit.transform.gameObject.layer == 11){
				go_voisins[1] = hit.transform.gameObject;
				b_isNextToEnd = true;
			}
		}

		if(Physics.Raycast(transform.position, Vector3.right, out hit, 2f, layerMask)){
			if(hit.transform.gameObject.layer == 8){
				go_voisins[2] = hit.transform.GetComponentInChildren<Pipe_Detection>().gameObject;
			}

			if(hit.transform.gameObject.layer == 9){
				go_parent = hit.transform.gameObject;
				go_voisins[2] = hit.transform.gameObject;
				b_isNextToValve = true;
			}

			if(hit.transform.gameObject.layer == 11){
				go_voisins[2] = hit.transform.gameObject;
				b_isNextToEnd = true;
			}
		}

		if(Physics.Raycast(transform.position, -Vector3.up, out hit, 2f, layerMask)){
			if(hit.transform.gameObject.layer == 8){
				go_voisins[3] = hit.transform.GetComponentInChildren<Pipe_Detection>().gameObject;
			}

			if(hit.transform.gameObject.layer == 9){
				go_parent = hit.transform.gameObject;
				go_voisins[3] = hit.transform.gameObject;
				b_isNextToValve = true;
			}

			if(hit.transform.gameObject.layer == 11){
				go_voisins[3] = hit.transform.gameObject;
				b_isNextToEnd = true;
			}
		}
	}

	/// <summary>
	/// Each side pairs with the neighbour's opposite side (0 with 2, 1 with 3). Both pipes'
	/// b_isLinked are written, so a neighbour's flags change even though only this pipe turned.
	/// </summary>
	private void DetectLinks(){
		Debug.Log ("detect links");

		// Testing the parent's layer selects pipe neighbours, whose stored object is the child
		// under the layer-8 holder.
		if (go_voisins [0] != null && go_voisins [0].transform.parent.gameObject.layer == 8) {
			Pipe_Detection voisin = go_voisins [0].GetComponent<Pipe_Detection> ();

			if (i_currentPipeNodePos [0] == 1 && voisin.i_currentPipeNodePos [2] == 1) {
				b_isLinked [0] = true;
				voisin.b_isLinked [2] = true;
			} else {
				b_isLinked [0] = false;
				voisin.b_isLinked [2] = false;
			}
		}
		// Valve and end flags change only when DetectVoisin set the matching b_isNext flag; an
		// opening of 1 connects and 0 disconnects.
		if (go_voisins [0] != null && go_voisins [0].layer == 9){
			if (b_isNextToValve) {
				if (i_currentPipeNodePos [0] == 1) {
					b_isConnectToValve = true;
				} else if (i_currentPipeNodePos [0] == 0){
					b_isConnectToValve = false;
				}
			}
		}

		if (go_voisins [0] != null && go_voisins [0].layer == 11){
			if (b_isNextToEnd) {
				if (i_currentPipeNodePos [0] == 1) {
					b_isConnectToEnd = true;
				} else if (i_currentPipeNodePos [0] == 0){
					b_isConnectToEnd = false;
				}
			}
		}

		if (go_voisins [1] != null && go_voisins [1].transform.parent.gameObject.layer == 8) {
			Pipe_Detection voisin = go_voisins [1].GetComponent<Pipe_Detection> ();

			if (i_currentPipeNodePos [1] == 1 && voisin.i_currentPipeNodePos [3] == 1) {
				b_isLinked [1] = true;
				voisin.b_isLinked [3] = true;
			} else {
				b_isLinked [1] = false;
				voisin.b_isLinked [3] = false;
			}
		}
		if (go_voisins [1] != null && go_voisins [1].layer == 9){
			if (b_isNextToValve) {
				if (i_currentPipeNodePos [1] == 1) {
					b_isConnectToValve = true;
				} else if (i_currentPipeNodePos [1] == 0){
					b_isConnectToValve = false;
				}
			}
		}
		if (go_voisins [1] != null && go_voisins [1].layer == 11){
			if (b_isNextToEnd) {
				if (i_currentPipeNodePos [1] == 1) {
					b_isConnectToEnd = true;
				} else if (i_currentPipeNodePos [1] == 0){
					b_isConnectToEnd = false;
				}
			}
		}

		if (go_voisins [2] != null && go_voisins [2].transform.parent.gameObject.layer == 8) {
			Pipe_Detection voisin = go_voisins [2].GetComponent<Pipe_Detection> ();

			if (i_currentPipeNodePos [2] == 1 && voisin.i_currentPipeNodePos [0] == 1) {
				b_isLinked [2] = true;
				voisin.b_isLinked [0] = true;
			} else {
				b_isLinked [2] = false;
				voisin.b_isLinked [0] = false;
			}
		}
		if (go_voisins [2] != null && go_voisins [2].layer == 9){
			if (b_isNextToValve) {
				if (i_currentPipeNodePos [2] == 1) {
					b_isConnectToValve = true;
				} else if (i_currentPipeNodePos [2] == 0){
					b_isConnectToValve = false;
				}
			}
		}
		if (go_voisins [2] != null && go_voisins [2].layer == 11){
			if (b_isNextToEnd) {
				if (i_currentPipeNodePos [2] == 1) {
					b_isConnectToEnd = true;
				} else if (i_currentPipeNodePos [2] == 0){
					b_isConnectToEnd = false;
				}
			}
		}

		if (go_voisins [3] != null && go_voisins [3].transform.parent.gameObject.layer == 8) {
			Pipe_Detection voisin = go_voisins [3].GetComponent<Pipe_Detection> ();

			if (i_currentPipeNodePos [3] == 1 && voisin.i_currentPipeNodePos [1] == 1) {
				b_isLinked [3] = true;
				voisin.b_isLinked [1] = true;
			} else {
				b_isLinked [3] = false;
				voisin.b_isLinked [1] = false;
			}
		}
		if (go_voisins [3] != null && go_voisins [3].layer == 9){
			if (b_isNextToValve) {
				if (i_currentPipeNodePos [3] == 1) {
					b_isConnectToValve = true;
				} else if (i_currentPipeNodePos [3] == 0){
					b_isConnectToValve = false;
				}
			}
		}
		if (go_voisins [3] != null && go_voisins [3].layer == 11){
			if (b_isNextToEnd) {
				if (i_currentPipeNodePos [3] == 1) {
					b_isConnectToEnd = true;
				} else if (i_currentPipeNodePos [3] == 0){
					b_isConnectToEnd = false;
				}
			}
		}
		// Clearing the holder's b_isRotate lets Pipe_Rotation.OnClick accept the next turn.
		t_pipeHolder.GetComponent<Pipe_Rotation> ().b_isRotate = false;
	}

	/// <summary>
	/// b_canWater is checked again after the wait, because an earlier coroutine may already have
	/// filled this pipe.
	/// </summary>
	IEnumerator WaterDelay(float delay){
		yield return new WaitForSeconds (delay);
		if (b_canWater) {
			GoWater ();
		}
	}

	public void GoWater(){
		// Counts this pipe. When the count equals end_NumberPipeInstant, and that is above 1,
		// End_DelayGJ starts after this pipe's fill time plus 0.5 s.
		GameManager.Instance.end_NumberPipe ++;
		if(GameManager.Instance.end_NumberPipeInstant > 1 
			&& GameManager.Instance.end_NumberPipeInstant == GameManager.Instance.end_NumberPipe){
			StartCoroutine(GameManager.Instance.End_DelayGJ(1f/GetComponent<FilledRenderer3D>().effectSmoothChangeSpeed + 0.5f));
		}
		s_EB.valueCurrent = 100;
		if (b_containCreature) {
			var eb = GetComponent<EnergyBar3DBase> ();
			// Removes the first background texture by copying the array into a list, dropping
			// index 0 and writing the list back, then counts one saved creature.
			var backgrounds = new System.Collections.Generic.List<EnergyBar3DBase.AtlasTex>(eb.atlasTexturesBackground);
			backgrounds.RemoveAt (0);
			eb.atlasTexturesBackground = backgrounds.ToArray ();
			UIManager.Instance.creatures_save++;
		}
		// Clearing the flag stops Update from starting more delays and makes pending WaterDelay
		// calls do nothing.
		if (b_canWater) {
			b_canWater = false;
		}
	}
}
