/*
 * Drives a chapter-based level-select screen in which each chapter holds 20 level buttons,
 * numbered, labelled and named for the current difficulty ("N" or "H") and chapter. Awake lays out
 * chapter 1 without animation. ChangeChapter then moves one chapter at a time, refilling both
 * button sets and sliding two grids so the chapter being left moves out as the new one moves in.
 * ReloadChapter listens to the saved level stats and refreshes one button when its level belongs
 * to the chapter on screen. LoadLevel_IG writes the chosen level and mode into SaveVar and opens
 * the "Loading" scene, whose Loading script then loads "InGame"; the lock-message methods share
 * one scale tween and one timed hide coroutine.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class LevelsMenu : MonoBehaviour
{
    private static LevelsMenu instance;

    public static LevelsMenu Instance
    {
        get
        {
            return LevelsMenu.instance;
        }
    }

    private void Awake()
    {
        LevelsMenu.instance = this;
        this.li_levelsParameters = new List<string>();
        this.lockMessage.ResetToBeginning();
        this.chapter = 1;
        // grid2's x is captured here, before any chapter change has moved it, because every later
        // slide uses it as the distance to travel.
        this.initPos_grid2 = this.grid2.transform.localPosition.x;
        this.ChargePanel(this.difficulty, this.chapter);
    }

    private void Start()
    {
        SaveVar.Instance.prefLevelsStats.onchange += this.ReloadChapter;
    }

    /// <summary>
    /// Turns a global level number back into a 0-based index within the current difficulty's
    /// numbering, reversing the level formula in ChangeChapter. Example with ChaptersPerMode 5 in
    /// "N": level 2101 gives 2100 / 20 = 105, which is not below 5, so the index is 2100 - 2000 =
    /// 100, which is chapter 6, first button.
    /// </summary>
    public void ReloadChapter(int level, string newParam)
    {
        int levelIndex = 0;
        if (difficulty == "N")
        {
            if (((level - 1) / 20) < SaveVar.Instance.ChaptersPerMode)
            {
                levelIndex = level - 1;
            }
            else
            {
                levelIndex = level - 1 - 2000;
            }
        }
        else if (difficulty == "H")
        {
            // Hard levels come after the ChaptersPerMode * 20 normal ones, so that block is
            // subtracted first; additional hard chapters also carry the 4000 offset.
            if (((level - 1) / 20 - SaveVar.Instance.ChaptersPerMode) < SaveVar.Instance.ChaptersPerMode)
            {
                levelIndex = level - 1 - SaveVar.Instance.ChaptersPerMode * 20;
            }
            else
            {
                levelIndex = level - 1 - SaveVar.Instance.ChaptersPerMode * 20 - 4000;
            }
        }
        Debug.Log("reload level " + (levelIndex % 20 + 1) + " from chapter " + (levelIndex / 20 + 1));
        // Only a level in the chapter on screen is refreshed, and index % 20 is its slot: index 36
        // is chapter 2, so li_levels[16], the button labelled 17.
        if (chapter == (levelIndex / 20 + 1))
        {
            li_levels[levelIndex % 20].ChangeChapter();
        }
    }

    private void Update()
    {
    }

    /// <summary>
    /// Any difficulty string other than "N" or "H" leaves the mode label as it was; the layout
    /// itself is done by ChangeChapter with direction 0, so nothing slides.
    /// </summary>
    public void ChargePanel(string difficulty, int chapitre)
    {
        if (difficulty == "N")
        {
            this.label_mode.text = this.ts_modeMedium.str;
        }
        else if (difficulty == "H")
        {
            this.label_mode.text = this.ts_modeHard.str;
        }
        this.label_chap.text = string.Format(this.ts_chapter.str, chapitre);
        this.ChangeChapter(chapitre, 0);
    }

    /// <summary>
    /// direction -1 or 1 steps the chapter down or up, staying within 1 to ChaptersPerMode +
    /// AdditionalChaptersPerMode, and 0 only redraws it; from here on chapitre holds the new
    /// chapter.
    /// </summary>
    public void ChangeChapter(int chapitre, int direction)
    {
        if (direction == -1)
        {
            if (chapitre > 1)
            {
                chapitre--;
            }
        }
        else if ((direction == 1) && (chapitre < (SaveVar.Instance.ChaptersPerMode + SaveVar.Instance.AdditionalChaptersPerMode)))
        {
            chapitre++;
        }
        // The arrows are greyed to 0.3 at the first and last chapter and set back to white
        // elsewhere; the red channel is read as the arrow's current state.
        if (chapitre == 1)
        {
            if (this.leftArrow.color.r == 1f)
            {
                this.leftArrow.color = new Color(0.3f, 0.3f, 0.3f, 1f);
            }
        }
        else if (this.leftArrow.color.r == 0.3f)
        {
            this.leftArrow.color = new Color(1f, 1f, 1f, 1f);
        }
        if (chapitre == (SaveVar.Instance.ChaptersPerMode + SaveVar.Instance.AdditionalChaptersPerMode))
        {
            if (this.rightArrow.color.r == 1f)
            {
                this.rightArrow.color = new Color(0.3f, 0.3f, 0.3f, 1f);
            }
        }
        else if (this.rightArrow.color.r == 0.3f)
        {
            this.rightArrow.color = new Color(1f, 1f, 1f, 1f);
        }
        // coefMode 1 adds ChaptersPerMode * 20 so hard levels follow the normal ones, and
        // coefAddChap moves chapters past ChaptersPerMode into their own range (2000 normal, 4000
        // hard); any other difficulty keeps the previous values.
        if (difficulty == "N")
        {
            if (chapitre <= SaveVar.Instance.ChaptersPerMode)
            {
                this.coefMode = 0;
                this.coefAddChap = 0;
            }
            else
            {
                this.coefMode = 0;
                this.coefAddChap = 2000;
            }
        }
        else if (difficulty == "H")
        {
            if (chapitre <= SaveVar.Instance.ChaptersPerMode)
            {
                this.coefMode = 1;
                this.coefAddChap = 0;
            }
            else
            {
                this.coefMode = 1;
                this.coefAddChap = 4000;
            }
        }
        // With no direction only the first Count - 20 buttons, the incoming set, are filled, and
        // the grids are not tweened.
        if (direction == 0)
        {
            for (int i = 1; i < (this.li_levels.Count + 1 - 20); i++)
            {
                // Global level id. Example: hard mode, ChaptersPerMode 5, chapter 2, i = 3 gives
                // 20 + 3 + 100 + 0 = 123; in normal mode the same button gets 23.
                this.li_levels[i - 1].level = (((20 * (chapitre - 1)) + i) + (SaveVar.Instance.ChaptersPerMode * 20 * this.coefMode)) + this.coefAddChap;
                // levelName is the chapter-relative number without mode offsets; below 10 the
                // object name is zero-padded, giving "Level-05" but "Level-12", while the label
                // shows only the position 1 to 20 within the chapter.
                if (((20 * (chapitre - 1)) + i) < 10)
                {
                    this.li_levels[i - 1].levelName = (20 * (chapitre - 1)) + i;
                    this.li_levels[i - 1].gameObject.name = "Level-0" + this.li_levels[i - 1].levelName;
                    this.li_levels[i - 1].label_level.text = i.ToString();
                }
                else
                {
                    this.li_levels[i - 1].levelName = (20 * (chapitre - 1)) + i;
                    this.li_levels[i - 1].gameObject.name = "Level-" + this.li_levels[i - 1].levelName;
                    this.li_levels[i - 1].label_level.text = i.ToString();
                }                
                if (difficulty == "N")
                {
                    this.li_levels[i - 1].isHardMode = false;
                }
                else if (difficulty == "H")
                {
                    this.li_levels[i - 1].isHardMode = true;
                }
                this.li_levels[i - 1].ChangeChapter();                
            }
        }
        else
        {
            for (int j = 1; j < (this.li_levels.Count + 1 - 20); j++)
            {
                this.li_levels[j - 1].level = (((20 * (chapitre - 1)) + j) + (SaveVar.Instance.ChaptersPerMode * 20 * this.coefMode)) + this.coefAddChap;
                if (((20 * (chapitre - 1)) + j) < 10)
                {
                    this.li_levels[j - 1].levelName = (20 * (chapitre - 1)) + j;
                    this.li_levels[j - 1].gameObject.name = "Level-0" + this.li_levels[j - 1].levelName;
                    this.li_levels[j - 1].label_level.text = j.ToString();
                }
                else
                {
                    this.li_levels[j - 1].levelName = (20 * (chapitre - 1)) + j;
                    this.li_levels[j - 1].gameObject.name = "Level-" + this.li_levels[j - 1].levelName;
                    this.li_levels[j - 1].label_level.text = j.ToString();
                }                
                if (difficulty == "N")
                {
                    this.li_levels[j - 1].isHardMode = false;
                }
                else if (difficulty == "H")
                {
                    this.li_levels[j - 1].isHardMode = true;
                }
                this.li_levels[j - 1].ChangeChapter();
            }
            // Buttons from index 20 on get the chapter being left: chapitre + (-1 - direction)
            // equals (chapitre - direction) - 1. Example: moving right from 2 to 3 gives 20 * 1 =
            // 20, so they show levels 21 to 40, chapter 2.
            for (int k = 21; k < (this.li_levels.Count + 1); k++)
            {
                this.li_levels[k - 1].level = (((20 * (chapitre + (-1 - direction))) + (k - 20)) + (SaveVar.Instance.ChaptersPerMode * 20 * this.coefMode)) + this.coefAddChap;
                if (((20 * (chapitre + (-1 - direction))) + (k - 20)) < 10)
                {
                    this.li_levels[k - 1].levelName = (20 * (chapitre + (-1 - direction))) + (k - 20);
                    this.li_levels[k - 1].gameObject.name = "Level-0" + this.li_levels[k - 1].levelName;
                    this.li_levels[k - 1].label_level.text = (k - 20).ToString();
                }
                else
                {
                    this.li_levels[k - 1].levelName = (20 * (chapitre + (-1 - direction))) + (k - 20);
                    this.li_levels[k - 1].gameObject.name = "Level-" + this.li_levels[k - 1].levelName;
                    this.li_levels[k - 1].label_level.text = (k - 20).ToString();
                }                
                if (difficulty == "N")
                {
                    this.li_levels[k - 1].isHardMode = false;
                }
                else if (difficulty == "H")
                {
                    this.li_levels[k - 1].isHardMode = true;
                }
                this.li_levels[k - 1].ChangeChapter();
            }
            // grid1 slides in from initPos_grid2 * direction to 0 while grid2 slides from 0 to the
            // opposite side; with direction 1 and initPos_grid2 800, grid1 goes from 800 to 0 and
            // grid2 from 0 to -800.
            this.grid1.ResetToBeginning();
            this.grid1.from = new Vector3((this.initPos_grid2 * direction), this.grid1.transform.localPosition.y, 0f);
            this.grid1.to = new Vector3(0f, this.grid1.transform.localPosition.y, 0f);
            this.grid1.PlayForward();
            this.grid2.ResetToBeginning();
            this.grid2.from = new Vector3(0f, this.grid2.transform.localPosition.y, 0f);
            this.grid2.to = new Vector3((this.initPos_grid2 * -direction), this.grid2.transform.localPosition.y, 0f);
            this.grid2.PlayForward();
        }
        this.label_chap.text = string.Format(this.ts_chapter.str, chapitre);
        // ReloadChapter compares against this stored chapter to decide whether a changed level is
        // on screen.
        this.chapter = chapitre;
        SaveVar.Instance.Change_XPipes(chapitre);
    }

    /// <summary>
    /// level becomes currentLevelName and drives the rotation, pipe and deviation settings, while
    /// realLevel becomes currentLevel.
    /// </summary>
    public void LoadLevel_IG(int level, int realLevel)
    {
        SaveVar.Instance.Change_NumberRotate(level);
        SaveVar.Instance.Change_YPipes(level);
        SaveVar.Instance.ChangeDeviations(level);
        SaveVar.Instance.currentLevelName = level;
        SaveVar.Instance.currentLevel = realLevel;
        if (difficulty == "N")
        {
            SaveVar.Instance.isNormalMode = true;
            SaveVar.Instance.isHardMode = false;
            SaveVar.Instance.isArcadeMode = false;
            // nextLevel is level + 1 until the last level of all chapters, then 0; with
            // ChaptersPerMode 5 and 1 additional chapter there are 120 levels, so level 120 sets
            // nextLevel to 0.
            if (level < ((SaveVar.Instance.ChaptersPerMode + SaveVar.Instance.AdditionalChaptersPerMode) * 20))
            {
                SaveVar.Instance.nextLevel = level + 1;
            }
            else
            {
                SaveVar.Instance.nextLevel = 0;
            }
        }
        else if (difficulty == "H")
        {
            SaveVar.Instance.isNormalMode = false;
            SaveVar.Instance.isHardMode = true;
            SaveVar.Instance.isArcadeMode = false;
            if (level < ((SaveVar.Instance.ChaptersPerMode + SaveVar.Instance.AdditionalChaptersPerMode) * 20))
            {
                SaveVar.Instance.nextLevel = level + 1;
            }
            else
            {
                SaveVar.Instance.nextLevel = 0;
            }
        }
        // hidePub is called for 0, 1 and 2 before the scene change.
        PluginScript.Instance.hidePub(0);
        PluginScript.Instance.hidePub(1);
        PluginScript.Instance.hidePub(2);
        Application.LoadLevel("Loading");
    }

    /// <summary>
    /// If the message is already showing (scale not zero), its pending hide is cancelled and the
    /// bubble effect plays at its place before the tween restarts; a fresh hide is then scheduled 3
    /// seconds later. Stopping by name works because the coroutine is only ever started by its
    /// string name.
    /// </summary>
    public void LockMessage(Vector3 targetPosition)
    {
        if (this.lockMessage.transform.localScale != Vector3.zero)
        {
            StopCoroutine("Kill_LockMessage");
            this.killBubble.transform.position = this.lockMessage.transform.position;
            this.killBubble.Play();
        }
        this.lockMessage.ResetToBeginning();
        this.lockMessage.PlayForward();
        StartCoroutine("Kill_LockMessage", 3);
    }

    /// <summary>
    /// Cancels the timed hide first so it cannot fire after the message has already been hidden
    /// here.
    /// </summary>
    public void InstantKill_LockMessage()
    {
        StopCoroutine("Kill_LockMessage");
        this.lockMessage.enabled = false;
        this.lockMessage.ResetToBeginning();
        this.killBubble.transform.position = this.lockMessage.transform.position;
        this.killBubble.Play();
    }

    /// <summary>
    /// After delay seconds, hides the message only if it is still visible; a zero scale means it
    /// was already hidden.
    /// </summary>
    private IEnumerator Kill_LockMessage(float delay)
    {
        yield return new WaitForSeconds(delay);
        if (this.lockMessage.transform.localScale != Vector3.zero)
        {
            this.lockMessage.enabled = false;
            this.lockMessage.ResetToBeginning();
            this.killBubble.transform.position = this.lockMessage.transform.position;
            this.killBubble.Play();
        }
    }

    [Header("Prefs Modes Challenge")]
    public List<Button_LevelChoice> li_levels;
    public string difficulty;
    public int chapter;
    public List<string> li_levelsParameters;
    public int deviations;
    public int x;
    public int y;
    public int ecartX;
    public int ecartY;
    public int coefX;
    public int coefY;
    [Header("UI")]
    public UILabel label_chap;
    public TranslatedString ts_chapter;
    public UILabel label_mode;
    public TranslatedString ts_modeMedium;
    public TranslatedString ts_modeHard;
    public UISprite leftArrow;
    public UISprite rightArrow;
    [Header("Tween")]
    public TweenPosition background1;
    public TweenPosition grid1;
    public TweenPosition background2;
    public TweenPosition grid2;
    private float initPos_grid2;
    public TweenScale lockMessage;
    public ParticleSystem killBubble;
    /// <summary>
    /// coefMode and coefAddChap are set and read inside ChangeChapter.
    /// </summary>
    public int coefMode;
    public int coefAddChap;
}
