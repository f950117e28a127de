/*
 * Turns a pipe tile a quarter turn clockwise per click with a TweenRotation on its child, then
 * passes the resting angle to the child's Pipe_Detection. Init must run before Start, which reads
 * the child transform that Init stores. b_isRotate is set in Rotate and cleared by Pipe_Detection,
 * so clicks are ignored mid-turn.
 */
using UnityEngine;

public class Pipe_Rotation : MonoBehaviour {

	public bool b_isRotate;
	private int i_targetRotate;
	private int i_pipeRotate;

	private TweenRotation TR_pipe;
	private Transform t_pipe;

	public void Init(){
		TR_pipe = GetComponentInChildren<TweenRotation>();
		t_pipe = TR_pipe.transform;
		i_pipeRotate = (int)t_pipe.eulerAngles.z;
		TR_pipe.from = new Vector3 (0, 0, i_pipeRotate);
		TR_pipe.to = new Vector3 (0, 0, i_pipeRotate);
	}

	// Use this for initialization
	void Start () {
		i_pipeRotate = (int)t_pipe.eulerAngles.z;
		// Each turn subtracts 90: from 0 the target is -90, which eulerAngles reports as 270.
		i_targetRotate = i_pipeRotate - 90;
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	public void Rotate(){
		b_isRotate = true;
		TR_pipe.ResetToBeginning();
		TR_pipe.from = new Vector3 (0, 0, i_pipeRotate);
		TR_pipe.to = new Vector3 (0, 0, i_targetRotate);
		TR_pipe.PlayForward ();
	}

	public void End_Rotate(){
		// Without an active turn, the tween is reset and the tile snaps back to its last resting
		// angle.
		if (b_isRotate) {
			t_pipe.eulerAngles = new Vector3 (0, 0, i_targetRotate);
			i_pipeRotate = i_targetRotate;
			i_targetRotate = i_pipeRotate - 90;
			t_pipe.GetComponent<Pipe_Detection> ().MajAngle ();
		} else {
			TR_pipe.ResetToBeginning();
			t_pipe.eulerAngles = new Vector3 (0, 0, i_pipeRotate);
			i_pipeRotate = (int)t_pipe.eulerAngles.z;
			t_pipe.GetComponent<Pipe_Detection>().MajAngle();
		}
	}

	void OnClick(){
		if (!b_isRotate && !GameManager.Instance.b_isEnd && !GameManager.Instance.b_isPause) {
			Rotate ();
		}
	}
}
