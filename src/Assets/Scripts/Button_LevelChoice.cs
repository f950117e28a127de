/*
 * Shows one level button in the level menu from the saved record of that level. ChangeChapter
 * reads SaveVar.Instance.prefLevelsStats[level], a string whose first character is a T/F lock flag
 * and whose next four are T/F flags. It unlocks the entry in the saved data when its unlock rules
 * hold, then derives isLocked and the tint and hands the four flags to Init. Init picks the icon
 * sprite and checker marks from how many flags are set and plays the staggered entrance through
 * show.
 */
using UnityEngine;

public class Button_LevelChoice : MonoBehaviour
{

    public UISprite sprite;
    public UISprite[] checkers;
    private static string spriteName = "SPR_ui_level_icon_"; // number need to be set at the end begin by an 0 to 9

    public int levelName;
    public int level;

    public bool isHardMode;	// on l'utilise juste pour le debug, sinon toutes les données sur la difficulté sont reprises dans LevelsMenu.Instance.difficulty

    public UILabel label_level;

    public bool isLocked;
    public UISprite lockSprite;

    void Awake()
    {
    }

    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {

    }

    /// <summary>
    /// A random delay of up to half a second staggers buttons that show together; rewinding first
    /// lets the tween replay on every refresh.
    /// </summary>
    public void show()
    {
        TweenScale animIn = GetComponent<TweenScale>();
        animIn.delay = Random.Range(0f, 0.5f);
        animIn.ResetToBeginning();
        animIn.PlayForward();
    }

    public void hide()
    {
    }

    /// <summary>
    /// num counts the set flags, 0 to 4, and selects the icon: two set flags give spriteName plus
    /// "02".
    /// </summary>
    public void Init(bool zero, bool one, bool two, bool three)
    {
        int num = 0;
        if(zero)
        {
            num++;
        }
        if(one)
        {
            num++;
        }
        if(two)
        {
            num++;
        }
        if(three)
        {
            num++;
        }

        sprite.spriteName = Button_LevelChoice.spriteName + "0" + num;

        // Below four, each of checkers 0 to 3 mirrors its flag and checker 4 is hidden; with all
        // four set, only checker 4 shows. checkers needs at least five entries.
        if (num < 4)
        {
            checkers[0].gameObject.SetActive(zero);
            checkers[1].gameObject.SetActive(one);
            checkers[2].gameObject.SetActive(two);
            checkers[3].gameObject.SetActive(three);
            checkers[4].gameObject.SetActive(false);
        }
        else
        {
            checkers[0].gameObject.SetActive(false);
            checkers[1].gameObject.SetActive(false);
            checkers[2].gameObject.SetActive(false);
            checkers[3].gameObject.SetActive(false);
            checkers[4].gameObject.SetActive(true);
        }

        lockSprite.gameObject.SetActive(isLocked);

        show();
    }

    public void ChangeChapter()
    {	
	    // Level 1 and level ChaptersPerMode*20+1 are always unlocked, and the four flags are kept
	    // by copying characters 1 to 4 behind a new F.
	    if(level == 1 && SaveVar.Instance.prefLevelsStats[level].Substring(0, 1) == "T")
	    {
		    string tempSubStr = SaveVar.Instance.prefLevelsStats[level].Substring(1, 4);
		    SaveVar.Instance.prefLevelsStats[level] = "F" + tempSubStr;
	    }

        if (level == (SaveVar.Instance.ChaptersPerMode * 20 + 1) && SaveVar.Instance.prefLevelsStats[level].Substring(0, 1) == "T")
        {
            string tempSubStr = SaveVar.Instance.prefLevelsStats[level].Substring(1, 4);
            SaveVar.Instance.prefLevelsStats[level] = "F" + tempSubStr;
        }

        // A still-locked level unlocks when any of the four flags of the level before it is set;
        // levelName 0 skips every rule. levelName ChaptersPerMode*20+1 instead checks index
        // ChaptersPerMode*20 on difficulty N, or twice that on H: with ChaptersPerMode 3, index 60
        // or 120.
        if (SaveVar.Instance.prefLevelsStats[level].Substring(0, 1) == "T")
        {
            if (levelName > 0 && levelName != SaveVar.Instance.ChaptersPerMode * 20 + 1)
            {
                if (SaveVar.Instance.prefLevelsStats[level - 1].Substring(1, 1) == "T"
                    || SaveVar.Instance.prefLevelsStats[level - 1].Substring(2, 1) == "T"
                    || SaveVar.Instance.prefLevelsStats[level - 1].Substring(3, 1) == "T"
                    || SaveVar.Instance.prefLevelsStats[level - 1].Substring(4, 1) == "T")
                {
                    string tempSubStr = SaveVar.Instance.prefLevelsStats[level].Substring(1, 4);
                    SaveVar.Instance.prefLevelsStats[level] = "F" + tempSubStr;
                }
            }
            else if (levelName == SaveVar.Instance.ChaptersPerMode * 20 + 1 && LevelsMenu.Instance.difficulty == "N")
            {
                int index = SaveVar.Instance.ChaptersPerMode * 20;
                if (SaveVar.Instance.prefLevelsStats[index].Substring(1, 1) == "T"
                    || SaveVar.Instance.prefLevelsStats[index].Substring(2, 1) == "T"
                    || SaveVar.Instance.prefLevelsStats[index].Substring(3, 1) == "T"
                    || SaveVar.Instance.prefLevelsStats[index].Substring(4, 1) == "T")
                {
                    string tempSubStr = SaveVar.Instance.prefLevelsStats[level].Substring(1, 4);
                    SaveVar.Instance.prefLevelsStats[level] = "F" + tempSubStr;
                }
            }
            else if (levelName == SaveVar.Instance.ChaptersPerMode * 20 + 1 && LevelsMenu.Instance.difficulty == "H")
            {
                int index = 2 * SaveVar.Instance.ChaptersPerMode * 20;
                if (SaveVar.Instance.prefLevelsStats[index].Substring(1, 1) == "T"
                    || SaveVar.Instance.prefLevelsStats[index].Substring(2, 1) == "T"
                    || SaveVar.Instance.prefLevelsStats[index].Substring(3, 1) == "T"
                    || SaveVar.Instance.prefLevelsStats[index].Substring(4, 1) == "T")
                {
                    string tempSubStr = SaveVar.Instance.prefLevelsStats[level].Substring(1, 4);
                    SaveVar.Instance.prefLevelsStats[level] = "F" + tempSubStr;
                }

            }
        }

        // Each flag is true only for an exact T; any other character reads as false.
        string tempSubStrLocked = SaveVar.Instance.prefLevelsStats[level].Substring(0, 1);
        string zero = SaveVar.Instance.prefLevelsStats[level].Substring(1, 1);
        bool starZero = false;
        if (zero == "T")
        {
            starZero = true;
        }
        string one = SaveVar.Instance.prefLevelsStats[level].Substring(2, 1);
        bool starOne = false;
        if (one == "T")
        {
            starOne = true;
        }
        string two = SaveVar.Instance.prefLevelsStats[level].Substring(3, 1);
        bool starTwo = false;
        if (two == "T")
        {
            starTwo = true;
        }
        string three = SaveVar.Instance.prefLevelsStats[level].Substring(4, 1);
        bool starThree = false;
        if (three == "T")
        {
            starThree = true;
        }

        // A lock character other than T or F leaves isLocked and the tint as they were.
        if (tempSubStrLocked == "T")
        {
            isLocked = true;
            sprite.color = new Color(0.3f, 0.3f, 0.3f, 1f);
        }
        else if (tempSubStrLocked == "F")
        {
            isLocked = false;
            sprite.color = new Color(1f, 1f, 1f, 1f);
        }

        // Init refreshes the lock sprite from the isLocked set just above, so this call must come
        // after it.
        Init(starZero, starOne, starTwo, starThree);
    }
}
