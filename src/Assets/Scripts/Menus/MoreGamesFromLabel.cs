/*
 * Sets the text of the UILabel on the same GameObject once, in Awake, to a phrase chosen by the
 * device's system language. A language without its own case falls back to the same English phrase
 * that SystemLanguage.English gets.
 */
using UnityEngine;

public class MoreGamesFromLabel : MonoBehaviour
{
    private void Awake()
    {
        // Application.systemLanguage reports the operating system's language, not a setting inside
        // the game, so the text follows the device and is only chosen again when this object wakes
        // again. Each case looks up GetComponent<UILabel>, so a UILabel must be present on this
        // object.
        switch (Application.systemLanguage)
        {
            case SystemLanguage.Chinese:
                GetComponent<UILabel>().text = "更多游戏";
                break;
            case SystemLanguage.Czech:
                GetComponent<UILabel>().text = "Další hry z";
                break;
            case SystemLanguage.Danish:
                GetComponent<UILabel>().text = "Flere spil fra";
                break;
            case SystemLanguage.English:
                GetComponent<UILabel>().text = "More Games from";
                break;
            case SystemLanguage.Finnish:
                GetComponent<UILabel>().text = "Lisää pelejä";
                break;
            case SystemLanguage.French:
                GetComponent<UILabel>().text = "Plus de jeux de";
                break;
            case SystemLanguage.German:
                GetComponent<UILabel>().text = "Mehr Spiele aus";
                break;
            case SystemLanguage.Greek:
                GetComponent<UILabel>().text = "Περισσότερα παιχνίδια από";
                break;
            case SystemLanguage.Indonesian:
                GetComponent<UILabel>().text = "Lebih dari games";
                break;
            case SystemLanguage.Italian:
                GetComponent<UILabel>().text = "Altri Giochi da";
                break;
            case SystemLanguage.Japanese:
                GetComponent<UILabel>().text = "他のゲーム";
                break;
            case SystemLanguage.Korean:
                GetComponent<UILabel>().text = "더 많은 게임";
                break;
            case SystemLanguage.Lithuanian:
                GetComponent<UILabel>().text = "Daugiau žaidimų iš";
                break;
            case SystemLanguage.Norwegian:
                GetComponent<UILabel>().text = "Flere spill fra";
                break;
            case SystemLanguage.Polish:
                GetComponent<UILabel>().text = "Więcej gier z";
                break;
            case SystemLanguage.Portuguese:
                GetComponent<UILabel>().text = "Mais Jogos de";
                break;
            case SystemLanguage.Romanian:
                GetComponent<UILabel>().text = "Mai multe jocuri de la";
                break;
            case SystemLanguage.Russian:
                GetComponent<UILabel>().text = "Больше игр из";
                break;
            case SystemLanguage.SerboCroatian:
                GetComponent<UILabel>().text = "Више од игре";
                break;
            case SystemLanguage.Spanish:
                GetComponent<UILabel>().text = "Mas juegos de";
                break;
            case SystemLanguage.Swedish:
                GetComponent<UILabel>().text = "Fler spel från";
                break;
            case SystemLanguage.Thai:
                GetComponent<UILabel>().text = "เกมอื่น ๆ";
                break;
            case SystemLanguage.Turkish:
                GetComponent<UILabel>().text = "Den fazla oyun";
                break;
            // Any language without its own case, such as Dutch or Hungarian, gets the English
            // phrase.
            default:
                GetComponent<UILabel>().text = "More Games from";
                break;
        }
    }
}
