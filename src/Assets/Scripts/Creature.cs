/*
 * Drives one creature sprite: an endless idle animation loop, an entry tween, and a single outcome
 * once its pipe empties, either shrinking away as saved or bursting as lost. Init sets up the
 * animator and tweens according to ID and binds non-negative IDs to a fat pipe. Update then polls
 * that pipe, the game-end flag and the timer, with playOnce letting each outcome fire only once
 * until Init runs again. The static name list is copied and drawn from without repeats to skin
 * three creatures and their star icons.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Creature : MonoBehaviour
{
    /// <summary>
    /// Init's switch lists these names in the same order, so an index means the same skin in both.
    /// </summary>
    public static List<string> all_creature = new List<string>
    {
        "SPR_beast_skin_basic",
        "SPR_beast_skin_black",
        "SPR_beast_skin_atom",
        "SPR_beast_skin_coal",
        "SPR_beast_skin_fire",
        "SPR_beast_skin_gold",
        "SPR_beast_skin_mercury",
        "SPR_beast_skin_photon",
        "SPR_beast_skin_slime",
        "SPR_beast_skin_spark"
    };
    /// <summary>
    /// Rebuilt in Init for ID 0; RandomSprite removes each name it hands out, so the three
    /// creatures get different skins.
    /// </summary>
    public static List<string> all_creature_copy;

    Animator anim;

    private bool isPlaying = false;
    /// <summary>
    /// Holds both the wait before a play burst (whole seconds 1 to 9) and the burst length (0.2 or
    /// 0.4 s).
    /// </summary>
    float randomDelay;
    int randomAnimTime;
    /// <summary>
    /// Only RandomSprite sets this, so an instance that never runs it keeps 0 and gets the basic
    /// skin in Init when ID is below 0.
    /// </summary>
    int randomBody;
    public UISprite body;

    public GameObject creatureHolder;

    string nameSprite;

    TweenPosition tweenP;
    TweenRotation tweenR;
    TweenScale tweenS;
    TweenAlpha tweenA;

    // -2 = random
    // -1 = title screen
    // 0 = mode game,  0 et 1 pour UIGrid save
    [Range(-2, 2)]
    public int ID;

    /// <summary>
    /// Set when an outcome starts so Update fires its tweens and sounds once; Init clears it.
    /// </summary>
    private bool playOnce = false;

    /// <summary>
    /// Stays null unless Init ran with ID &gt;= 0 in a non-arcade level that needs creatures, and
    /// Update does nothing while it is null.
    /// </summary>
    private PipeScript fatPipe;

    public UISprite modele;
    public UISprite save;
    /// <summary>
    /// Read by other Creature instances in ActiveMove_CreatureSaved, through their modele sprite's
    /// parent.
    /// </summary>
    private bool isSaved;

    /// <summary>
    /// Keeps the scale tween's own curve, because the lost branch swaps in explodeCurve and Init
    /// puts this one back.
    /// </summary>
    private AnimationCurve init_scaleCurve;
    public AnimationCurve explodeCurve;
    public float explodeDuration;

    public RefAudioClip voice1;
    public RefAudioClip voice2;
    public RefAudioClip voice3;
    public RefAudioClip voice4;
    public RefAudioClip defaite;

    // Use this for initialization
    void Start()
    {
        // Only negative IDs set themselves up here; the others read tweenS next, which only Init
        // assigns.
        if (ID < 0)
        {
            Init();
        }

        if (ID >= 0)
        {
            init_scaleCurve = tweenS.animationCurve;
        }


        if (Application.loadedLevelName == "InGame")
        {
            if (LevelGenerator.Instance.isArcadeMode == false)
            {
                // Random.Range with int arguments excludes the upper bound, so the first burst
                // waits 1 to 9 whole seconds.
                randomDelay = Random.Range(1, 10);
                StartCoroutine("CreatureAnim", randomDelay);
            }
            else
            {
                StopCoroutine("CreatureAnim");
                this.gameObject.SetActive(false);
            }
        }
        else
        {
            randomDelay = Random.Range(1, 10);
            StartCoroutine("CreatureAnim", randomDelay);
        }
    }

    // Update is called once per frame
    void Update()
    {
        // Normal mode: saved once the pipe no longer holds the creature and the game has ended; it
        // spins and shrinks to zero over one second.
        if (Application.loadedLevelName == "InGame" && LevelGenerator.Instance.isNormalMode == true && LevelGenerator.Instance.isHardMode == false)
        {
            if (fatPipe != null && fatPipe.b_containCreature == false && playOnce == false && GameManager.Instance.b_isEnd == true)
            {
                isSaved = true;
                tweenS.duration = 1.0f;
                tweenS.from = transform.localScale;
                tweenS.to = Vector3.zero;

                tweenR.PlayForward();
                tweenS.PlayForward();
                playOnce = true;
            }
        }
        else if (Application.loadedLevelName == "InGame" && LevelGenerator.Instance.isHardMode == true && LevelGenerator.Instance.isNormalMode == false)
        {
            // Hard mode adds the clock: saving also needs f_timer below maxTime_Timer.
            if (fatPipe != null && fatPipe.b_containCreature == false && playOnce == false && GameManager.Instance.b_isEnd == true && GameManager.Instance.f_timer < GameManager.Instance.maxTime_Timer)
            {
                isSaved = true;
                tweenS.duration = 1.0f;
                tweenS.from = transform.localScale;
                tweenS.to = Vector3.zero;

                tweenR.PlayForward();
                tweenS.PlayForward();
                playOnce = true;
            }
            else if (fatPipe != null && fatPipe.b_containCreature == false)
            {
                // Lost: the pipe is empty while the game is still running, or time has run out.
                if (GameManager.Instance.b_isEnd == false || GameManager.Instance.f_timer >= GameManager.Instance.maxTime_Timer)
                {
                    if (playOnce == false)
                    {
                        isSaved = false;
                        tweenS.duration = explodeDuration;
                        tweenS.animationCurve = explodeCurve;
                        // Bursts from nothing to one and a half times the current size; a scale of
                        // (2,2,2) ends at (3,3,3).
                        tweenS.from = Vector3.zero;
                        tweenS.to = transform.localScale + (transform.localScale / 2);

                        tweenS.PlayForward();
                        tweenA.PlayForward();
                        playOnce = true;

                        // SFX => timer tant que la creature n'est pas save on déclenche sfx
                        StartCoroutine("SFX_looseCreature", explodeDuration);
                        if (SaveVar.Instance.prefSounds.val == true)
                        {
                            SoundEventManager.I.Play(GameManager.Instance.refLooseBestiole);
                        }


                    }
                }
            }
        }

        // Runs after the branches above in every scene and mode; once they have set playOnce it no
        // longer matches, otherwise it gives the saved outcome, or the lost burst without any
        // sound.
        if (fatPipe != null && fatPipe.b_containCreature == false && playOnce == false && GameManager.Instance.b_isEnd == true)
        {
            isSaved = true;
            tweenS.duration = 1.0f;
            tweenS.from = transform.localScale;
            tweenS.to = Vector3.zero;

            tweenR.PlayForward();
            tweenS.PlayForward();
            playOnce = true;
        }
        else if (fatPipe != null && fatPipe.b_containCreature == false && playOnce == false && GameManager.Instance.b_isEnd == false)
        {
            isSaved = false;
            tweenS.duration = explodeDuration;
            tweenS.animationCurve = explodeCurve;
            tweenS.from = Vector3.zero;
            tweenS.to = transform.localScale + (transform.localScale / 2);

            tweenS.PlayForward();
            tweenA.PlayForward();
            playOnce = true;
        }

    }

    /// <summary>
    /// isPlaying lets this and CreatureIdle each act only after the other, so the Animator flag
    /// alternates.
    /// </summary>
    IEnumerator CreatureAnim(float delay)
    {
        yield return new WaitForSeconds(delay);
        if (!isPlaying)
        {
            isPlaying = true;
            // Random.Range(0, 2) gives 0 or 1, picking a 0.2 or 0.4 second burst.
            randomAnimTime = Random.Range(0, 2);
            switch (randomAnimTime)
            {
                case 0: randomDelay = 0.2f; break;
                case 1: randomDelay = 0.4f; break;
            }
            anim.SetBool("play", true);
            StartCoroutine("CreatureIdle", randomDelay);
        }
    }

    /// <summary>
    /// Ends the burst and schedules the next one 1 to 9 seconds later.
    /// </summary>
    IEnumerator CreatureIdle(float delay)
    {
        yield return new WaitForSeconds(delay);
        if (isPlaying)
        {
            isPlaying = false;
            randomDelay = Random.Range(1, 10);
            anim.SetBool("play", false);
            StartCoroutine("CreatureAnim", randomDelay);
        }
    }

    /// <summary>
    /// Can run more than once, since it clears playOnce and restores the scale curve.
    /// </summary>
    public void Init()
    {
        // ID -2 animates through creatureHolder instead of its own object.
        if (ID > -2)
        {
            anim = this.GetComponent<Animator>();
        }
        else
        {
            anim = creatureHolder.GetComponent<Animator>();
        }

        tweenP = GetComponent<TweenPosition>();
        tweenP.ResetToBeginning();

        if (ID > -2)
        {
            tweenR = GetComponent<TweenRotation>();
            tweenR.ResetToBeginning();

            tweenS = GetComponent<TweenScale>();
            if (init_scaleCurve != null)
            {
                tweenS.animationCurve = init_scaleCurve;
            }

            tweenS.enabled = false;
            tweenS.ResetToBeginning();
        }


        playOnce = false;


        if (ID >= 0)
        {
            if (!LevelGenerator.Instance.isArcadeMode)
            {
                if (LevelGenerator.Instance.b_needCreatures == true)
                {
                    fatPipe = GameManager.Instance.l_allFatPipes[ID].transform.parent.GetComponent<PipeScript>();

                    tweenP.ResetToBeginning();
                    // World position is divided by the root's scale to get local units; the
                    // creature slides from 20 above the pipe to 20 below it.
                    tweenP.from = new Vector3(GameManager.Instance.l_allFatPipes[ID].transform.position.x / transform.root.localScale.x, GameManager.Instance.l_allFatPipes[ID].transform.position.y / transform.root.localScale.y + 20, 0);
                    tweenP.to = new Vector3(GameManager.Instance.l_allFatPipes[ID].transform.position.x / transform.root.localScale.x, GameManager.Instance.l_allFatPipes[ID].transform.position.y / transform.root.localScale.y - 20, 0);
                    tweenP.PlayForward();


                    transform.localScale = LevelGenerator.Instance.t_level.localScale * transform.root.localScale.x / 1.5f;

                    tweenA = GetComponent<TweenAlpha>();
                    tweenA.enabled = false;
                    tweenA.ResetToBeginning();

                    // Cancels a defeat sound still pending from an earlier loss.
                    StopCoroutine("SFX_looseCreature");

                    // The save sprite has its own Creature, which is reset along with this one.
                    save.GetComponent<Creature>().Init();
                }
            }
        }
        else if (ID == -1)
        {
            tweenP.ResetToBeginning();
            // Title-screen creature moves from 50 above its current height to 50 below it, at x =
            // 0.
            tweenP.from = new Vector3(0, transform.position.y + 50, 0);
            tweenP.to = new Vector3(0, transform.position.y - 50, 0);
            tweenP.PlayForward();
        }
        else if (ID == -2)
        {
            // Starts with its own tweens and the holder's stopped; ActiveMove_CreatureSaved plays
            // them later.
            this.GetComponent<TweenPosition>().ResetToBeginning();
            this.GetComponent<TweenPosition>().enabled = false;

            creatureHolder.GetComponent<TweenPosition>().ResetToBeginning();
            creatureHolder.GetComponent<TweenPosition>().enabled = false;

            creatureHolder.GetComponent<TweenRotation>().ResetToBeginning();
            creatureHolder.GetComponent<TweenRotation>().enabled = false;

        }

        if (ID == 0)
        {
            // Only the ID 0 instance refills the copy and skins all three creatures.
            all_creature_copy = new List<string>(all_creature);

            RandomSprite();
        }

        if (ID < 0)
        {
            switch (randomBody)
            {
                case 0: nameSprite = "SPR_beast_skin_basic"; break;
                case 1: nameSprite = "SPR_beast_skin_black"; break;
                case 2: nameSprite = "SPR_beast_skin_atom"; break;
                case 3: nameSprite = "SPR_beast_skin_coal"; break;
                case 4: nameSprite = "SPR_beast_skin_fire"; break;
                case 5: nameSprite = "SPR_beast_skin_gold"; break;
                case 6: nameSprite = "SPR_beast_skin_mercury"; break;
                case 7: nameSprite = "SPR_beast_skin_photon"; break;
                case 8: nameSprite = "SPR_beast_skin_slime"; break;
                case 9: nameSprite = "SPR_beast_skin_spark"; break;
            }
            body.spriteName = nameSprite;
        }
    }

    /// <summary>
    /// Takes the modele's skin and plays the jump tweens, but only when the creature owning that
    /// modele was saved.
    /// </summary>
    public void ActiveMove_CreatureSaved()
    {
        if (modele.transform.parent.GetComponent<Creature>().isSaved == true)
        {
            body.spriteName = modele.spriteName;

            tweenP.PlayForward();
            creatureHolder.GetComponent<TweenPosition>().PlayForward();
            creatureHolder.GetComponent<TweenRotation>().PlayForward();
        }
    }

    public void StopJump()
    {
        creatureHolder.GetComponent<TweenPosition>().enabled = false;
        creatureHolder.GetComponent<TweenRotation>().enabled = false;
    }

    /// <summary>
    /// The delay is explodeDuration, so the defeat voice follows the end of the burst.
    /// </summary>
    IEnumerator SFX_looseCreature(float delay)
    {
        yield return new WaitForSeconds(delay);

        if (SaveVar.Instance.prefSounds.val == true)
        {
            SoundEventManager.I.Play(defaite);
        }
    }

    public void RandomSprite()
    {
        // Three draws without replacement, so the copy must hold at least three names; from ten
        // names, a draw of 4 gives the fire skin and leaves nine.
        for (int i = 0; i < 3; ++i)
        {
            randomBody = Random.Range(0, all_creature_copy.Count);
            GameManager.Instance.s_creatures[i].body.spriteName = all_creature_copy[randomBody];

            switch (i)
            {
                // Each star icon shows the skin of the creature with the same index.
                case 0: UIManager.Instance.UIstars_1.spriteName = all_creature_copy[randomBody]; break;
                case 1: UIManager.Instance.UIstars_2.spriteName = all_creature_copy[randomBody]; break;
                case 2: UIManager.Instance.UIstars_3.spriteName = all_creature_copy[randomBody]; break;
            }

            all_creature_copy.RemoveAt(randomBody);
        }
    }
}
