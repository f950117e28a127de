/*
 * Returns a fallen pipe to stock after a delay: the coroutine resets its local pose, moves it from
 * the falling list to the stock copies and deactivates it.
 */
using UnityEngine;
using System.Collections;

public class RemoveFallingPipe : MonoBehaviour {
	public UISprite water;

	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	public IEnumerator Delay_Remove(float delay){
		yield return new WaitForSeconds (delay);
		// Making the body kinematic at the end turns a repeated call into a no-op; RemoveAt(0)
		// drops the oldest falling entry without looking this object up.
		if (!GetComponent<Rigidbody> ().isKinematic) {
			transform.localEulerAngles = Vector3.zero;
			transform.localPosition = Vector3.zero;
			GameManager.Instance.l_fallingPipes.RemoveAt (0);
			GameManager.Instance.l_stockPipesCopies.Add (gameObject);
			gameObject.SetActive (false);
			GetComponent<Rigidbody> ().velocity = Vector3.zero;
			GetComponent<Rigidbody> ().isKinematic = true;
		}
	}
}
