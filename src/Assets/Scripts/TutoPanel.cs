/*
 * Fills a tutorial panel with the sprite, title and text chosen by its type, then after a short
 * delay asks the pause panel to show it through Go_Tuto. Reset undoes this: it cancels a pending
 * show, rewinds this panel's tweens and the pause panel's tutorial frame tween, hides the arrow
 * and sets Time.timeScale back to 1.
 */
using UnityEngine;
using System.Collections;

public class TutoPanel : MonoBehaviour {

	public enum parametters{
		CH_Creatures,
		CH_Timer,
		AR_x2,
		AR_Timer,
		AR_BlockedPipe,
		AR_Hammer
	};

	public UILabel lbl_tutoTitle;
	public UILabel lbl_tutoTexte;
	public UISprite spr_tuto;
	public Transform tutoArrow;
	public Transform arrowPosition;
	/// <summary>
	/// Chosen per panel; TutoParametters switches on it to pick the content.
	/// </summary>
	public parametters type;
	public PausePanel s_pausePanel;
	public TweenScale btn_OK;
	public bool isReset;

	public TranslatedString str_CH_Creatures;
	public TranslatedString str_CH_CreaturesTitle;
	public TranslatedString str_CH_Timer;
	public TranslatedString str_CH_TimerTitle;
	public TranslatedString str_AR_x2;
	public TranslatedString str_AR_x2Title;
	public TranslatedString str_AR_Timer;
	public TranslatedString str_AR_TimerTitle;
	public TranslatedString str_AR_BlockedPipe;
	public TranslatedString str_AR_BlockedPipeTitle;
	public TranslatedString str_AR_Hammer;
	public TranslatedString str_AR_HammerTitle;

	void Start () {
		tutoArrow.gameObject.SetActive(false);
		btn_OK.ResetToBeginning();
	}

	void Update () {
	}

	public void TutoParametters(){
		switch(type){
		case parametters.CH_Creatures:
			spr_tuto.spriteName = "SPR_ui_beast_alive";
			lbl_tutoTitle.text = str_CH_CreaturesTitle.str;
			lbl_tutoTexte.text = str_CH_Creatures.str;
			// The creature tutorial waits 1 second and the others 0.5. Starting the coroutine by
			// name lets Reset cancel it with StopCoroutine and the same name.
			StartCoroutine("Delay_ShowTuto",1f);
			break;
		case parametters.CH_Timer:
			spr_tuto.spriteName = "SPR_ui_beast_alive";
			lbl_tutoTitle.text = str_CH_TimerTitle.str;
			lbl_tutoTexte.text = str_CH_Timer.str;
			StartCoroutine("Delay_ShowTuto",0.5f);
			break;
		case parametters.AR_x2:
			spr_tuto.spriteName = "SPR_bonus_x2_60";
			lbl_tutoTitle.text = str_AR_x2Title.str;
			lbl_tutoTexte.text = str_AR_x2.str;
			StartCoroutine("Delay_ShowTuto",0.5f);
			break;
		case parametters.AR_Timer:
			spr_tuto.spriteName = "SPR_bonus_timer_60";
			lbl_tutoTitle.text = str_AR_TimerTitle.str;
			lbl_tutoTexte.text = str_AR_Timer.str;
			StartCoroutine("Delay_ShowTuto",0.5f);
			break;
		case parametters.AR_BlockedPipe:
			spr_tuto.spriteName = "pipe_straight_blocked";
			lbl_tutoTitle.text = str_AR_BlockedPipeTitle.str;
			lbl_tutoTexte.text = str_AR_BlockedPipe.str;
			StartCoroutine("Delay_ShowTuto",0.5f);
			break;
		case parametters.AR_Hammer:
			spr_tuto.spriteName = "SPR_bonus_hammer_60";
			lbl_tutoTitle.text = str_AR_HammerTitle.str;
			lbl_tutoTexte.text = str_AR_Hammer.str;
			StartCoroutine("Delay_ShowTuto",0.5f);
			break;
		}
	}

	IEnumerator Delay_ShowTuto(float delay){
		// WaitForSeconds uses scaled time, so this wait does not finish while Time.timeScale is 0.
		yield return new WaitForSeconds(delay);
		s_pausePanel.Go_Tuto();
	}

	public void Reset(){
		StopCoroutine("Delay_ShowTuto");
		TweenPosition tp = GetComponent<TweenPosition>();
		TweenScale ntp = s_pausePanel.modeleNinepatchTuto.GetComponent<TweenScale>();
		TweenAlpha[] ta = GetComponentsInChildren<TweenAlpha>();
		// Playing forward and then resetting leaves each tween at its start values, and disabling
		// it keeps it from running until it is played again.
		tp.PlayForward();
		tp.ResetToBeginning();
		tp.enabled = false;
		ntp.PlayForward ();
		ntp.ResetToBeginning ();
		ntp.enabled = false;
		for (int i = 0; i < ta.Length; i++) {
			ta [i].PlayForward ();
			ta [i].ResetToBeginning ();
			ta [i].enabled = false;
		}
		btn_OK.PlayForward();
		btn_OK.ResetToBeginning();
		btn_OK.enabled = false;
		tutoArrow.gameObject.SetActive(false);
		Time.timeScale =1;
	}
}
