/*
 * Plays the Spine character's idle, win, lose and explosion animations with matching sounds, and
 * picks one of four skins at random. ResetChar chooses the skin and that character's win and lose
 * clips, clears animIsPlaying and returns to the looping idle. Win, Loose and Explode swap in a
 * non-looping animation by name and restart it. Win uses animIsPlaying so that its sounds play
 * once per reset rather than on every call.
 */
using UnityEngine;

public class CharAnim : MonoBehaviour
{
    private SkeletonAnimation anim;
    private int randomChar;

    [Header("SFX")]
    public RefAudioClip refLoose1;
    public RefAudioClip refLoose2;
    public RefAudioClip refLoose3;
    public RefAudioClip refLoose4;
    private RefAudioClip refLoose;
    public RefAudioClip refWin1;
    public RefAudioClip refWin2;
    public RefAudioClip refWin3;
    public RefAudioClip refWin4;
    private RefAudioClip refWin;

    public RefAudioClip refExplode;

    private bool animIsPlaying;

    // Use this for initialization
    void Start()
    {
        anim = GetComponent<SkeletonAnimation>();
        ResetChar();
    }

    // Update is called once per frame
    void Update()
    {
        // Pressing keypad 5 rerolls the character at any time.
        if (Input.GetKeyDown(KeyCode.Keypad5))
        {
            ResetChar();
        }
    }

    void Idle()
    {
        anim.AnimationName = "idle";
        anim.loop = true;
        // Reset rebuilds the skeleton, which is what applies a skin written to initialSkinName in
        // ResetChar.
        anim.Reset();
    }

    public void Win()
    {
        // animIsPlaying is only set inside this branch, so with sounds off it stays false; the
        // victory animation restarts on every call either way.
        if(SaveVar.Instance.prefSounds.val && !animIsPlaying)
        {
            SoundEventManager.I.Play(refWin, 0.5f);
            SoundEventManager.I.Play(GameManager.Instance.s_pausePanel.sfx_jingleGoodJob, 0.2f);
            
            // With at least one saved creature, one of ten clips is drawn from Random.Range(0,
            // 10), whose maximum is excluded: 0 gives sfx_besiole1 and 9 gives sfx_besiole11.
            if(UIManager.Instance.creatures_save >0)
            {
                int rand = Random.Range(0, 10);
            
                RefAudioClip refBesiole = GameManager.Instance.s_pausePanel.sfx_besiole1;
                switch(rand)
                {
                    case 0:
                        refBesiole = GameManager.Instance.s_pausePanel.sfx_besiole1;
                        break;
                    case 1:
                        refBesiole = GameManager.Instance.s_pausePanel.sfx_besiole2;
                        break;
                    case 2:
                        refBesiole = GameManager.Instance.s_pausePanel.sfx_besiole3;
                        break;
                    case 3:
                        refBesiole = GameManager.Instance.s_pausePanel.sfx_besiole4;
                        break;
                    case 4:
                        refBesiole = GameManager.Instance.s_pausePanel.sfx_besiole5;
                        break;
                    case 5:
                        refBesiole = GameManager.Instance.s_pausePanel.sfx_besiole6;
                        break;
                    case 6:
                        refBesiole = GameManager.Instance.s_pausePanel.sfx_besiole7;
                        break;
                    case 7:
                        refBesiole = GameManager.Instance.s_pausePanel.sfx_besiole8;
                        break;
                    case 8:
                        refBesiole = GameManager.Instance.s_pausePanel.sfx_besiole10;
                        break;
                    case 9:
                        refBesiole = GameManager.Instance.s_pausePanel.sfx_besiole11;
                        break;
                }
            
                SoundEventManager.I.Play(refBesiole, 1.5f);
            }

            animIsPlaying = true;
        }

        anim.AnimationName = "victoire";
        anim.loop = false;
        anim.Reset();
    }

    public void Loose()
    {
        // Unlike Win, the lose sound has no once-per-reset guard and plays on each call while
        // sounds are on.
        if(SaveVar.Instance.prefSounds.val)
        {
            SoundEventManager.I.Play(refLoose, 0.25f);
        }

        anim.AnimationName = "defaite";
        anim.loop = false;
        anim.Reset();
    }

    public void Explode()
    {
        if(SaveVar.Instance.prefSounds.val)
        {
            SoundEventManager.I.Play(refExplode, 0f);
        }

        anim.AnimationName = "explosion";
        anim.loop = false;
        anim.Reset();
    }

    public void ResetChar()
    {
        animIsPlaying = false;
        // The value is 0 to 3 inclusive, because integer Random.Range excludes its maximum; each
        // case sets the skin name together with the matching win and lose clips.
        randomChar = Random.Range(0, 4);

        switch (randomChar)
        {
            case 0:
                refLoose = refLoose1;
                refWin = refWin1;
                anim.initialSkinName = "doc";
                break;
            case 1:
                refLoose = refLoose2;
                refWin = refWin2;
                anim.initialSkinName = "helen";
                break;
            case 2:
                refLoose = refLoose3;
                refWin = refWin3;
                anim.initialSkinName = "max";
                break;
            case 3:
                refLoose = refLoose4;
                refWin = refWin4;
                anim.initialSkinName = "robot";
                break;
        }

        Idle();
    }
}
