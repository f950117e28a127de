/*
 * Drives a yes/no button of the PopupUnityAds found two levels up by reconfiguring one TweenScale
 * with inspector-set parameter groups. Start applies the init group. A click applies the click
 * group, plays it with a sound, and blocks further clicks through stopAll until InitParam runs
 * again. Update waits for the click tween to finish before forwarding the click to the popup,
 * choosing ClickYes or ClickNo from the GameObject's name.
 */
using UnityEngine;

public class ButtonScaleUnityAds : MonoBehaviour {

    private TweenScale ts;
    private PopupUnityAds popupUnityAds;
    
    [Header("Init Param")]
    public Vector3 initFrom;
    public Vector3 initTo;
    public AnimationCurve initCurve;
    public float initDuration;
    public float initStartDelay;

    [Header("Constant Param")]
    public Vector3 constantFrom;
    public Vector3 constantTo;
    public AnimationCurve constantCurve;
    public float constantDuration;
    public float constantStartDelay;

    [Header("Over Param")]
    public Vector3 overFrom;
    public Vector3 overTo;
    public AnimationCurve overCurve;
    public float overDuration;
    public float overStartDelay;

    [Header("Click Param")]
    public Vector3 clickFrom;
    public Vector3 clickTo;
    public AnimationCurve clickCurve;
    public float clickDuration;
    public float clickStartDelay;

    bool clicked;
    bool stopAll;

	// Use this for initialization
    void Start()
    {
        popupUnityAds = transform.parent.parent.GetComponent<PopupUnityAds>();
        ts = GetComponent<TweenScale>();

        InitParam();
    }

    // Update is called once per frame
    void Update()
    {
        // The click tween is recognised by its curve, and a finished tween is one that has
        // disabled itself; clicked makes the forward happen only once. Names other than BTN_Yes
        // and BTN_No forward nothing.
        if (ts.animationCurve == clickCurve && !ts.enabled && clicked)
        {
            switch (name)
            {
                case "BTN_Yes":
                    popupUnityAds.ClickYes();
                    break;
                case "BTN_No":
                    popupUnityAds.ClickNo();
                    break;
            }
            clicked = false;
        }
    }

    void OnClick()
    {
        if (!stopAll)
        {
            clicked = true;
            ClickParam();
        }
    }

    public void InitParam()
    {
        ts.from = initFrom;
        ts.to = initTo;
        ts.animationCurve = initCurve;
        ts.duration = initDuration;
        ts.delay = initStartDelay;
        ts.style = UITweener.Style.Once;
        // Rewinds without calling Play, and clears stopAll so the button accepts clicks again.
        ts.ResetToBeginning();
        stopAll = false;
    }

    void ClickParam()
    {
        stopAll = true;
        ts.from = clickFrom;
        ts.to = clickTo;
        ts.animationCurve = clickCurve;
        ts.duration = clickDuration;
        ts.delay = clickStartDelay;
        ts.style = UITweener.Style.Once;
        ts.ResetToBeginning();
        ts.Play();

        // Sounds follow the same name match as Update and play only when the sound preference is
        // on.
        switch (name)
        {
            case "BTN_Yes":
                if (SaveVar.Instance.prefSounds.val)
                {
                    SoundEventManager.I.Play(GameManager.Instance.refClick, 0f);
                }
                break;
            case "BTN_No":
                if (SaveVar.Instance.prefSounds.val)
                {
                    SoundEventManager.I.Play(GameManager.Instance.refBack, 0f);
                }
                break;
        }
    }
}
