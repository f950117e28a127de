/*
 * Runs the home menu. Awake shows only the home panel and fades it in, then spreads six
 * pipe-and-button tween pairs across the screen width with staggered delays, and Update lets a
 * click skip that intro. ShowPanel and FadePanel switch panels: they activate and fade in the new
 * panel, choose which ad slot is visible for it, deactivate the old panel, and record the current
 * and back panels. GoIG sets the game mode flags and loads the "Loading" scene. switchPlayGames
 * recolours the Play Games buttons from the sign-in state; it is called from Start, when the Play
 * Games panel opens, and on resume.
 */
using System.Collections;
using UnityEngine;

public class HomeManager : MonoBehaviour
{
    /// <summary>
    /// Set in Awake, so Instance is null until this component has awoken.
    /// </summary>
    private static HomeManager instance;

    [Header("Panels")]
    public GameObject panelHome;
    public GameObject panelModes;
    public GameObject panelSettings;
    public GameObject panelLevels;
    public GameObject panelShop;
    public GameObject panelQuit;
    public GameObject panelPlayGames;
    /// <summary>
    /// Panel that FadePanel hides on the next switch; every panel passed here must carry a
    /// TweenAlpha.
    /// </summary>
    public GameObject _currentPanel;
    /// <summary>
    /// Panel reached by going back from the current one; null on the home panel, and left unchanged
    /// when a panel outside the chain set at the end of FadePanel is shown.
    /// </summary>
    public GameObject _backPanel;

    [Header("Panels")]
    public GameObject pipeQuit;
    public GameObject BTN_Yes;
    public GameObject BTN_No;
    public GameObject BTN_OtherGames;

    [Header("Sounds")]
    public RefAudioClip refClick;
    public RefAudioClip refBack;
    public RefAudioClip refButtons;
    public RefAudioClip refPage;

    [Header("Buttons Home Tween")]
    public TweenPosition tp_pipe1;
    public TweenPosition tp_button1;
    public TweenScale ts_button1;

    public TweenPosition tp_pipe2;
    public TweenPosition tp_button2;
    public TweenScale ts_button2;

    public TweenPosition tp_pipe3;
    public TweenPosition tp_button3;
    public TweenScale ts_button3;

    public TweenPosition tp_pipe4;
    public TweenPosition tp_button4;
    public TweenScale ts_button4;

    public TweenPosition tp_pipe5;
    public TweenPosition tp_button5;
    public TweenScale ts_button5;

    public TweenPosition tp_pipe6;
    public TweenPosition tp_button6;
    public TweenScale ts_button6;

    public GameObject panelDialog;

    public PlayerPreference launches;

    public GameObject btnPlayGames;
    public GameObject btnConnect;
    public GameObject btnLeaderboards;
    public GameObject btnAchievements;

    /// <summary>
    /// Pop-up whose scale tween shows it; a localScale of zero is read elsewhere in this class as
    /// "hidden".
    /// </summary>
    public TweenScale resetTutoMessage;
	public ParticleSystem killBubble;
    public UILabel labelConnexion;

    public static HomeManager Instance
    {
        get
        {
            return instance;
        }
    }

    void Awake()
    {
        instance = this;

        panelHome.SetActive(true);
        panelModes.SetActive(false);
        panelLevels.SetActive(false);
        panelSettings.SetActive(false);
        panelQuit.SetActive(false);
        panelPlayGames.SetActive(false);

        // The home panel fades in from the start of its alpha tween.
        TweenAlpha ta = panelHome.GetComponent<TweenAlpha>();
        ta.ResetToBeginning();
        ta.PlayForward();
        _currentPanel = panelHome;

        ///
        /// Buttons Home Initial Tween
        ///
        int ratio = 0;

        // Six equal columns across the screen width, one per pipe.
        ratio = 6;

        // Expects the camera on the third ancestor of tp_pipe1; another hierarchy makes mCamera
        // null.
        Camera mCamera = tp_pipe1.transform.parent.parent.parent.GetComponent<Camera>();

        int num = 0;
        float delay = 0.0f;
        // Pipe centres sit at the middle of each column: on a 1200 px wide screen, pipe1 (0.5/6)
        // lands at 100 px, and pipes 2 to 6 at 300, 500, 700, 900 and 1100 px.
        float pos = Screen.width * ((num + 0.5f) / ratio);
        // Converted to world space and divided by the root's x scale, so the tween works in the
        // root's local units; pipes keep their current y as the start and slide to y 0.
        Vector3 orig = mCamera.ScreenToWorldPoint(new Vector3(pos, 0, 0));
        tp_pipe1.from = new Vector3(orig.x / mCamera.transform.root.localScale.x, tp_pipe1.transform.localPosition.y, 0.0f);
        tp_pipe1.to = new Vector3(orig.x / mCamera.transform.root.localScale.x, 0.0f, 0.0f);
        // Each pipe starts 0.5 s after its button: buttons at 0, 0.5, 1, 1.5, 2 and 2.5 s, pipes
        // at 0.5 through 3 s.
        tp_pipe1.delay = delay+0.5f;
        tp_button1.delay = ts_button1.delay = delay;

        num = 1; delay = 0.5f;
        pos = Screen.width * ((num + 0.5f) / ratio);
        orig = mCamera.ScreenToWorldPoint(new Vector3(pos, 0, 0));
        tp_pipe2.from = new Vector3(orig.x / mCamera.transform.root.localScale.x, tp_pipe2.transform.localPosition.y, 0.0f);
        tp_pipe2.to = new Vector3(orig.x / mCamera.transform.root.localScale.x, 0.0f, 0.0f);
        tp_pipe2.delay = delay+0.5f;
        tp_button2.delay = ts_button2.delay = delay;

        // num stays 1 from here on, so the offsets 1.5, 2.5, 3.5 and 4.5 give columns 2 to 5 for
        // pipes 3 to 6.
        pos = Screen.width * ((num + 1.5f) / ratio);
        orig = mCamera.ScreenToWorldPoint(new Vector3(pos, 0, 0));
        tp_pipe3.from = new Vector3(orig.x / mCamera.transform.root.localScale.x, tp_pipe3.transform.localPosition.y, 0.0f);
        tp_pipe3.to = new Vector3(orig.x / mCamera.transform.root.localScale.x, 0.0f, 0.0f);
        tp_pipe3.delay = delay + 1f;
        tp_button3.delay = ts_button3.delay = delay + 0.5f;

        pos = Screen.width * ((num + 2.5f) / ratio);
        orig = mCamera.ScreenToWorldPoint(new Vector3(pos, 0, 0));
        tp_pipe4.from = new Vector3(orig.x / mCamera.transform.root.localScale.x, tp_pipe4.transform.localPosition.y, 0.0f);
        tp_pipe4.to = new Vector3(orig.x / mCamera.transform.root.localScale.x, 0.0f, 0.0f);
        tp_pipe4.delay = delay + 1.5f;
        tp_button4.delay = ts_button4.delay = delay + 1f;

        pos = Screen.width * ((num + 3.5f) / ratio);
        orig = mCamera.ScreenToWorldPoint(new Vector3(pos, 0, 0));
        tp_pipe5.from = new Vector3(orig.x / mCamera.transform.root.localScale.x, tp_pipe5.transform.localPosition.y, 0.0f);
        tp_pipe5.to = new Vector3(orig.x / mCamera.transform.root.localScale.x, 0.0f, 0.0f);
        tp_pipe5.delay = delay + 2f;
        tp_button5.delay = ts_button5.delay = delay + 1.5f;

        pos = Screen.width * ((num + 4.5f) / ratio);
        orig = mCamera.ScreenToWorldPoint(new Vector3(pos, 0, 0));
        tp_pipe6.from = new Vector3(orig.x / mCamera.transform.root.localScale.x, tp_pipe6.transform.localPosition.y, 0.0f);
        tp_pipe6.to = new Vector3(orig.x / mCamera.transform.root.localScale.x, 0.0f, 0.0f);
        tp_pipe6.delay = delay + 2.5f;
        tp_button6.delay = ts_button6.delay = delay + 2f;
		
		resetTutoMessage.ResetToBeginning();
		
		// Sign-in is attempted automatically only once; the flag is set right after the call,
		// whatever its result.
		if(!SaveVar.Instance.prefFirstSignIn.val)
		{
			AndroidPlugin.GameServices.signIn();
			SaveVar.Instance.prefFirstSignIn.val = true;
		}
    }

    void Start()
    {
        PluginScript.Instance.track("home");
        PluginScript.Instance.showPromo();


        // Counts home-screen starts; on the 10th, 20th, 30th and later multiples the dialog opens
        // unless the player chose neverAsk.
        SaveVar.Instance.prefNumberGame.val++;

        if (SaveVar.Instance.prefNumberGame.val % 10 == 0 && !SaveVar.Instance.neverAsk.val)
        {
            panelDialog.gameObject.SetActive(true);
            GetComponent<DialogBoxDemoControlScript>().show();
        }
        PluginScript.Instance.hidePub(0);
        PluginScript.Instance.hidePub(1);
        PluginScript.Instance.hidePub(2);

        // Leaderboards and achievements start dimmed; switchPlayGames below restores them if
        // already signed in.
        btnLeaderboards.GetComponent<UISprite>().color = new Color(0.5f, 0.5f, 0.5f, 0.7f);
        btnAchievements.GetComponent<UISprite>().color = new Color(0.5f, 0.5f, 0.5f, 0.7f);
        switchPlayGames(AndroidPlugin.GameServices.isSignedIn());
		
		// The cloud check waits 10 s so the sign-in can finish first.
		StartCoroutine(delay_ReceiveCloud(10f));
    }
	
	IEnumerator delay_ReceiveCloud(float delay)
	{
		yield return new WaitForSeconds(delay);

		// Loads slot 0 only when signed in and no cloud data has arrived yet.
		if (AndroidPlugin.GameServices.isSignedIn() && !CloudManager.receivedData)
		{
			AndroidPlugin.GameServices.AppState.load(0);
		}
	}

    void Update()
    {
        // Active only while the intro is still running, judged by whether the last pipe has
        // reached its target.
        if (tp_pipe6.transform.localPosition != tp_pipe6.to)
        {
            Vector3 pos = tp_pipe1.transform.localPosition;
            // Clicks are also ignored until the first pipe has risen to y -50 or above.
            if (pos.y >= -50)
            {
                if (Input.GetMouseButtonDown(0))
                {
                    // Zero duration and delay make each restarted tween jump straight to its end,
                    // which finishes the intro at once; ButtonsHome also reads these zero
                    // durations.
                    tp_pipe1.duration = tp_pipe1.delay = 0;
                    tp_button1.duration = tp_button1.delay = 0;
                    ts_button1.duration = ts_button1.delay = 0;

                    tp_pipe1.ResetToBeginning();
                    tp_pipe1.PlayForward();
                    ts_button1.ResetToBeginning();
                    ts_button1.PlayForward();
                    tp_button1.ResetToBeginning();
                    tp_button1.PlayForward();

                    if (tp_pipe2 != null)
                    {
                        tp_pipe2.duration = tp_pipe2.delay = 0;
                        tp_button2.duration = tp_button2.delay = 0;
                        ts_button2.duration = ts_button2.delay = 0;

                        tp_pipe2.ResetToBeginning();
                        tp_pipe2.PlayForward();
                        ts_button2.ResetToBeginning();
                        ts_button2.PlayForward();
                        tp_button2.ResetToBeginning();
                        tp_button2.PlayForward();
                    }

                    tp_pipe3.duration = tp_pipe3.delay = 0;
                    tp_button3.duration = tp_button3.delay = 0;
                    ts_button3.duration = ts_button3.delay = 0;

                    tp_pipe3.ResetToBeginning();
                    tp_pipe3.PlayForward();
                    ts_button3.ResetToBeginning();
                    ts_button3.PlayForward();
                    tp_button3.ResetToBeginning();
                    tp_button3.PlayForward();

                    tp_pipe4.duration = tp_pipe4.delay = 0;
                    tp_button4.duration = tp_button4.delay = 0;
                    ts_button4.duration = ts_button4.delay = 0;

                    tp_pipe4.ResetToBeginning();
                    tp_pipe4.PlayForward();
                    ts_button4.ResetToBeginning();
                    ts_button4.PlayForward();
                    tp_button4.ResetToBeginning();
                    tp_button4.PlayForward();

                    tp_pipe5.duration = tp_pipe5.delay = 0;
                    tp_button5.duration = tp_button5.delay = 0;
                    ts_button5.duration = ts_button5.delay = 0;

                    tp_pipe5.ResetToBeginning();
                    tp_pipe5.PlayForward();
                    ts_button5.ResetToBeginning();
                    ts_button5.PlayForward();
                    tp_button5.ResetToBeginning();
                    tp_button5.PlayForward();

                    tp_pipe6.duration = tp_pipe6.delay = 0;
                    tp_button6.duration = tp_button6.delay = 0;
                    ts_button6.duration = ts_button6.delay = 0;

                    tp_pipe6.ResetToBeginning();
                    tp_pipe6.PlayForward();
                    ts_button6.ResetToBeginning();
                    ts_button6.PlayForward();
                    tp_button6.ResetToBeginning();
                    tp_button6.PlayForward();
                }
            }
        }
    }

    /// <summary>
    /// Callers pass the panel to show; the previously current panel is hidden by FadePanel.
    /// </summary>
    public void ShowPanel(GameObject panel)
    {
        panel.SetActive(true);
        FadePanel(panel, _currentPanel);
    }

    void FadePanel(GameObject panel, GameObject currentPanel)
    {
        TweenAlpha ta = panel.GetComponent<TweenAlpha>();
        // The quit panel also replays its pipe slide and the pop-in of its three buttons.
        if (panel == panelQuit)
        {
            ta.ResetToBeginning();
            ta.PlayForward();
            pipeQuit.GetComponent<TweenPosition>().ResetToBeginning();
            pipeQuit.GetComponent<TweenPosition>().PlayForward();

            BTN_Yes.GetComponent<TweenScale>().ResetToBeginning();
            BTN_Yes.GetComponent<TweenScale>().PlayForward();

            BTN_No.GetComponent<TweenScale>().ResetToBeginning();
            BTN_No.GetComponent<TweenScale>().PlayForward();

            BTN_OtherGames.GetComponent<TweenScale>().ResetToBeginning();
            BTN_OtherGames.GetComponent<TweenScale>().PlayForward();

        }
        else
        {
            ta.ResetToBeginning();
            ta.PlayForward();
        }

        // Ad slots: the quit panel shows slot 1; settings, modes, levels and Play Games show slot
        // 0; home shows none. Other panels leave the slots as they were.
        if (panel == panelQuit)
        {
            PluginScript.Instance.hidePub(0);
            PluginScript.Instance.hidePub(1);
            PluginScript.Instance.hidePub(2);
            PluginScript.Instance.showPub(1);
        }

        if (panel == panelSettings)
        {
            // Syncs the sound toggle's initial state with the saved preference.
            panelSettings.GetComponentInChildren<UIToggle>().startsActive = SaveVar.Instance.prefSounds.val;
        }

        if (panel == panelHome)
        {
            PluginScript.Instance.hidePub(0);
            PluginScript.Instance.hidePub(1);
            PluginScript.Instance.hidePub(2);
        }


        if (panel == panelHome)
        {
            PluginScript.Instance.hidePub(0);
            PluginScript.Instance.hidePub(1);
            PluginScript.Instance.hidePub(2);
        }
        if (panel == panelSettings)
        {
            PluginScript.Instance.hidePub(0);
            PluginScript.Instance.hidePub(1);
            PluginScript.Instance.hidePub(2);
            PluginScript.Instance.showPub(0);
        }
        if (panel == panelModes)
        {
            PluginScript.Instance.hidePub(0);
            PluginScript.Instance.hidePub(1);
            PluginScript.Instance.hidePub(2);
            PluginScript.Instance.showPub(0);
        }
        if (panel == panelLevels)
        {
            PluginScript.Instance.hidePub(0);
            PluginScript.Instance.hidePub(1);
            PluginScript.Instance.hidePub(2);
            PluginScript.Instance.showPub(0);
        }
        if (panel == panelPlayGames)
        {
            PluginScript.Instance.hidePub(0);
            PluginScript.Instance.hidePub(1);
            PluginScript.Instance.hidePub(2);
            PluginScript.Instance.showPub(0);

            // Refreshes the buttons each time this panel opens, since sign-in may have changed.
            switchPlayGames(AndroidPlugin.GameServices.isSignedIn());
        }


        // The old panel's fade is reset to its start before it is deactivated, so it fades in
        // again the next time it is shown.
        TweenAlpha ta2 = currentPanel.GetComponent<TweenAlpha>();
        if (currentPanel == panelQuit)
        {
            ta2.ResetToBeginning();
        }
        else
        {
            ta2.ResetToBeginning();
        }

        currentPanel.SetActive(false);

        // Back chain: levels return to modes; modes, settings, quit and Play Games return to home;
        // home has no back target.
        _currentPanel = panel;
        if (_currentPanel == panelHome)
        {
            _backPanel = null;
        }
        else if (_currentPanel == panelModes)
        {
            _backPanel = panelHome;
        }
        else if (_currentPanel == panelLevels)
        {
            _backPanel = panelModes;
        }
        else if (_currentPanel == panelSettings)
        {
            _backPanel = panelHome;
        }
        else if (_currentPanel == panelQuit)
        {
            _backPanel = panelHome;
        }
        else if (_currentPanel == panelPlayGames)
        {
            _backPanel = panelHome;
        }
    }

    public void GoIG(int modeSelected, int levelSelected)
    {
        // Only 0 (normal), 1 (hard) and 2 (arcade) are handled; any other value leaves the
        // previous flags as they were.
        switch (modeSelected)
        {
            case 0:
                SaveVar.Instance.isNormalMode = true;
                SaveVar.Instance.isHardMode = false;
                SaveVar.Instance.isArcadeMode = false;
                break;
            case 1:
                SaveVar.Instance.isNormalMode = false;
                SaveVar.Instance.isHardMode = true;
                SaveVar.Instance.isArcadeMode = false;
                break;
            case 2:
                SaveVar.Instance.isNormalMode = false;
                SaveVar.Instance.isHardMode = false;
                SaveVar.Instance.isArcadeMode = true;
                break;
        }

        PluginScript.Instance.hidePub(0);
        PluginScript.Instance.hidePub(1);
        PluginScript.Instance.hidePub(2);

        // Ads are hidden before the scene change so none stay on screen in the loading scene.
        Application.LoadLevel("Loading");
    }

    public void ButtonsHome()
    {
        // The sound plays only with sounds enabled and only when no button tween has a zero
        // duration, which leaves the button sound out after a click has skipped the intro in
        // Update.
        if (ts_button1.duration != 0 && tp_pipe2 != null && ts_button2.duration != 0 && ts_button3.duration != 0 && ts_button4.duration != 0 && ts_button5.duration != 0 && ts_button6.duration != 0 && SaveVar.Instance.prefSounds.val)
        {
            SoundEventManager.I.Play(refButtons, 0);
        }
    }

    public void switchPlayGames(bool connected)
    {
        if (connected)
        {
            // Connected shows the green tint and the disconnect text and brightens leaderboards
            // and achievements; otherwise grey, the connect text, and the same dim colour Start
            // applies.
            btnPlayGames.GetComponent<UISprite>().color = new Color(173f / 255f, 207f / 255f, 74f / 255f);
            labelConnexion.text = TextManager.translate["res_google_disconnect"];

            btnLeaderboards.GetComponent<UISprite>().color = new Color(1f, 1f, 1f, 1f);
            btnAchievements.GetComponent<UISprite>().color = new Color(1f, 1f, 1f, 1f);
        }
        else
        {
            btnPlayGames.GetComponent<UISprite>().color = new Color(153f / 255f, 153f / 255f, 153f / 255f);
             labelConnexion.text = TextManager.translate["res_google_connect"];

            btnLeaderboards.GetComponent<UISprite>().color = new Color(0.5f, 0.5f, 0.5f, 0.7f);
            btnAchievements.GetComponent<UISprite>().color = new Color(0.5f, 0.5f, 0.5f, 0.7f);
        }
    }

    public void ShowResetTutoMessage(Vector3 targetPosition)
    {
        // A non-zero scale means the message is still showing: its pending auto-hide is stopped
        // and a burst plays where it sits before it pops in again.
        if (resetTutoMessage.transform.localScale != Vector3.zero)
        {
            // Stopping by name works because Kill_ResetTutoMessage is always started by name in
            // this class.
            StopCoroutine("Kill_ResetTutoMessage");
            killBubble.transform.position = resetTutoMessage.transform.position;
            killBubble.Play();
        }
        resetTutoMessage.ResetToBeginning();
        resetTutoMessage.PlayForward();
        // Hides the message automatically 2 seconds after it appears.
        StartCoroutine("Kill_ResetTutoMessage", 2);
    }

    public void InstantKill_ResetTutoMessage()
    {
        StopCoroutine("Kill_ResetTutoMessage");

        // Disabling the tween and resetting it to its start hides the message immediately instead
        // of waiting for the timer.
        resetTutoMessage.enabled = false;
        resetTutoMessage.ResetToBeginning();
        killBubble.transform.position = resetTutoMessage.transform.position;
        killBubble.Play();
    }

    IEnumerator Kill_ResetTutoMessage(float delay)
    {
        yield return new WaitForSeconds(delay);

        // Skips the burst if the message was already hidden, for example by
        // InstantKill_ResetTutoMessage.
        if (resetTutoMessage.transform.localScale != Vector3.zero)
        {
            resetTutoMessage.enabled = false;
            resetTutoMessage.ResetToBeginning();
            killBubble.transform.position = resetTutoMessage.transform.position;
            killBubble.Play();
        }
    }

    void OnApplicationPause(bool pauseStatus)
    {
        // On resume only: if the Play Games panel is open and PluginScript reports no sign-in, the
        // buttons are refreshed from AndroidPlugin's sign-in state.
        if (!pauseStatus)
        {
            if (_currentPanel == panelPlayGames && !PluginScript.Instance.isSignedIn())
            {
                switchPlayGames(AndroidPlugin.GameServices.isSignedIn());
            }
        }
    }
}
