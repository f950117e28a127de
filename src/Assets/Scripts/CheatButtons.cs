/*
 * Turns menu buttons into save-state cheats, one action per button chosen by type. A click either
 * toggles SaveVar.cheatMode or sets one reset/complete flag for the chapter shown in LevelsMenu
 * and then reloads that chapter through ChangeChapter. Every click ends with
 * SaveVar.Instance.Cheat(). The optional checker sprite mirrors cheatMode.
 */
using UnityEngine;

public class CheatButtons : MonoBehaviour {

    #region ENUM
    /// <summary>
    /// Values run from 0 to 7 in declaration order, and Unity stores enum fields by number, so
    /// reordering entries changes what existing buttons do.
    /// </summary>
    public enum EnumButtonType
    {
        CheatMode = 0,
        ResetLvlN120,
        ResetLvlH120,
        ResetLvlN,
        ResetLvlH,
        CompleteLvlN,
        CompleteLvlH,
        ResetAll
    }
    #endregion

    public EnumButtonType type;
    public UISprite checker;

    // Use this for initialization
    void Start () 
    {
        Debug.LogError("ATTENTION !!!!! BOUTONS DE CHEAT PRESENTS !!!!!!!!!!!!");
        if (checker != null)
        {
            // Matches the sprite to the flag's value when the button starts, before any click.
            checker.gameObject.SetActive(SaveVar.cheatMode);
        }
    }
	
	// Update is called once per frame
	void Update () 
    {

	}

    public void OnClick()
    {
        switch(type)
        {
            case EnumButtonType.CheatMode:
            {
                // Flips the flag and shows or hides the sprite to match the new value.
                SaveVar.cheatMode = !SaveVar.cheatMode;
                checker.gameObject.SetActive(SaveVar.cheatMode);
            }
                break;
            case EnumButtonType.ResetLvlN120:
                {
                    // Records the chapter selected in LevelsMenu so the flag set next applies to
                    // that chapter.
                    SaveVar.chapterNeedCheat = LevelsMenu.Instance.chapter;
                    SaveVar.resetLvlN120 = true;
                    // Passes the current chapter back in, so the menu stays on the same chapter
                    // while it reloads.
                    LevelsMenu.Instance.ChangeChapter(LevelsMenu.Instance.chapter, 0);
                }
                break;          
            case EnumButtonType.ResetLvlH120:
                {
                    SaveVar.chapterNeedCheat = LevelsMenu.Instance.chapter;
                    SaveVar.resetLvlH120 = true;
                    LevelsMenu.Instance.ChangeChapter(LevelsMenu.Instance.chapter, 0);
                }
                break;

            // * CHAPTER CHEAT (CHAPTER SELECTED in LVLMENU)
            case EnumButtonType.ResetLvlN:
                {
                    SaveVar.chapterNeedCheat = LevelsMenu.Instance.chapter;
                    SaveVar.resetLvlN = true;
                    LevelsMenu.Instance.ChangeChapter(LevelsMenu.Instance.chapter, 0);
                }
                break;
            case EnumButtonType.ResetLvlH:
                {
                    SaveVar.chapterNeedCheat = LevelsMenu.Instance.chapter;
                    SaveVar.resetLvlH = true;
                    LevelsMenu.Instance.ChangeChapter(LevelsMenu.Instance.chapter, 0);
                }
                break;                          
            case EnumButtonType.CompleteLvlN:
                {
                    SaveVar.chapterNeedCheat = LevelsMenu.Instance.chapter;
                    SaveVar.completeLvlN = true;
                    LevelsMenu.Instance.ChangeChapter(LevelsMenu.Instance.chapter, 0);
                }
                break;
            case EnumButtonType.CompleteLvlH:
                {
                    SaveVar.chapterNeedCheat = LevelsMenu.Instance.chapter;
                    SaveVar.completeLvlH = true;
                    LevelsMenu.Instance.ChangeChapter(LevelsMenu.Instance.chapter, 0);
                }
                break;
            // * PROFIL CHEAT
            case EnumButtonType.ResetAll:
                {
                    // Sets no chapterNeedCheat, because this case covers the whole profile rather
                    // than one chapter.
                    SaveVar.resetAll = true;
                    LevelsMenu.Instance.ChangeChapter(LevelsMenu.Instance.chapter, 0);
                }
                break;
        }
        // Runs after every case, including the CheatMode toggle.
        SaveVar.Instance.Cheat();
    }
}
