using UnityEngine;

public class Loading : MonoBehaviour {

	// Use this for initialization
	void Start () {
        // Loads InGame in the background, so this scene keeps running until it is ready.
        Application.LoadLevelAsync("InGame");
	}
}
