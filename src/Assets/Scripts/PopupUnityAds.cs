using UnityEngine;
using System.Collections;
using UnityEngine.Advertisements;

public class PopupUnityAds : MonoBehaviour {
	
	public TweenScale btn_Yes;
	public TweenScale btn_No;

	public PausePanel s_pausePanel;

	void Start () {
		if (Advertisement.isSupported){
			Advertisement.Initialize ("YOUR_UNITY_ADS_GAME_ID",false);
		}
		Reset ();
	}

	void Update () {
	
	}

	public void ShowUnityAds(){
		// Started by name so that StopCoroutine with the same name in Reset can cancel a pending
		// call.
		StartCoroutine ("Delay_ShowUnityAds", 0.5f);
	}

	IEnumerator Delay_ShowUnityAds(float delay){
		yield return new WaitForSeconds (delay);
		s_pausePanel.Go_UnityAds ();
	}

	public void Reset(){
		StopCoroutine ("Delay_ShowUnityAds");
		TweenPosition panel = GetComponent<TweenPosition> ();
		TweenScale popup = s_pausePanel.modeleNinepatchUnityAds.GetComponent<TweenScale> ();
		TweenAlpha[] alphas = GetComponentsInChildren<TweenAlpha> ();

		// PlayForward first sets the forward direction, so ResetToBeginning lands on the start
		// value; disabling then keeps the tween from playing.
		panel.PlayForward ();
		panel.ResetToBeginning ();
		panel.enabled = false;
		popup.PlayForward ();
		popup.ResetToBeginning ();
		popup.enabled = false;
		for (int i = 0; i< alphas.Length; i++){
			alphas [i].PlayForward ();
			alphas [i].ResetToBeginning ();
			alphas [i].enabled = false;
		}

		// Restores normal game speed, since the popup can open while time is paused.
		Time.timeScale = 1;
	}

	public void ClickYes(){
		Debug.Log("Yes");
		PluginScript.Instance.track("unityads/clickyesvideo");

		ShowOptions options = new ShowOptions(); 
		options.pause = true;
		options.resultCallback = ResetTimer; 
		Advertisement.Show("rewardedVideoZone", options);
	}

	public void ClickNo(){
		Debug.Log("No");
		PluginScript.Instance.track("unityads/clicknovideo");

		s_pausePanel.HideUnityAds();
		GameManager.Instance.Show_GameOver ();
	}

	public void ResetTimer(ShowResult result) 
	{ 
		// Only a finished video grants the second chance. Skipped and failed videos end the game
		// just like declining.
		switch (result) 
		{ 
		case ShowResult.Finished: 
			Debug.Log("FINISHED");
			PluginScript.Instance.track("unityads/videofinished/");

			GameManager.Instance.useUnityAds = true;
			// In any other mode, no second chance is started, but the popup still closes.
			if (SaveVar.Instance.isArcadeMode) {
				GameManager.Instance.Arcade_SecondeChance ();
			} else if (SaveVar.Instance.isHardMode) {
				GameManager.Instance.TimeAttack_SecondChance ();
			}
			s_pausePanel.HideUnityAds();
			break; 
		case ShowResult.Skipped: 			
			PluginScript.Instance.track("unityads/videoskipped/");
			s_pausePanel.HideUnityAds();
			GameManager.Instance.Show_GameOver ();
			break; 
		case ShowResult.Failed: 
			PluginScript.Instance.track("unityads/videofailed/");
			s_pausePanel.HideUnityAds();
			GameManager.Instance.Show_GameOver ();
			break; 
		} 
	}
}
