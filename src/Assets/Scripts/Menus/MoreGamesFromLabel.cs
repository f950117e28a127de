using UnityEngine;

public class MoreGamesFromLabel : MonoBehaviour
{
    private void Awake()
    {
        SystemLanguage systemLanguage = Application.systemLanguage;
        switch (systemLanguage)
        {
            case SystemLanguage.Chinese:
                base.GetComponent<UILabel>().text = "更多游戏";
                break;
            case SystemLanguage.Czech:
                base.GetComponent<UILabel>().text = "Další hry z";
                break;
            case SystemLanguage.Danish:
                base.GetComponent<UILabel>().text = "Flere spil fra";
                break;
            case SystemLanguage.English:
                base.GetComponent<UILabel>().text = "More Games from";
                break;
            case SystemLanguage.Finnish:
                base.GetComponent<UILabel>().text = "Lisää pelejä";
                break;
            case SystemLanguage.French:
                base.GetComponent<UILabel>().text = "Plus de jeux de";
                break;
            case SystemLanguage.German:
                base.GetComponent<UILabel>().text = "Mehr Spiele aus";
                break;
            case SystemLanguage.Greek:
                base.GetComponent<UILabel>().text = "Περισσότερα παιχνίδια από";
                break;
            case SystemLanguage.Indonesian:
                base.GetComponent<UILabel>().text = "Lebih dari games";
                break;
            case SystemLanguage.Italian:
                base.GetComponent<UILabel>().text = "Altri Giochi da";
                break;
            case SystemLanguage.Japanese:
                base.GetComponent<UILabel>().text = "他のゲーム";
                break;
            case SystemLanguage.Korean:
                base.GetComponent<UILabel>().text = "더 많은 게임";
                break;
            case SystemLanguage.Lithuanian:
                base.GetComponent<UILabel>().text = "Daugiau žaidimų iš";
                break;
            case SystemLanguage.Norwegian:
                base.GetComponent<UILabel>().text = "Flere spill fra";
                break;
            case SystemLanguage.Polish:
                base.GetComponent<UILabel>().text = "Więcej gier z";
                break;
            case SystemLanguage.Portuguese:
                base.GetComponent<UILabel>().text = "Mais Jogos de";
                break;
            case SystemLanguage.Romanian:
                base.GetComponent<UILabel>().text = "Mai multe jocuri de la";
                break;
            case SystemLanguage.Russian:
                base.GetComponent<UILabel>().text = "Больше игр из";
                break;
            case SystemLanguage.SerboCroatian:
                base.GetComponent<UILabel>().text = "Више од игре";
                break;
            case SystemLanguage.Spanish:
                base.GetComponent<UILabel>().text = "Mas juegos de";
                break;
            case SystemLanguage.Swedish:
                base.GetComponent<UILabel>().text = "Fler spel från";
                break;
            case SystemLanguage.Thai:
                base.GetComponent<UILabel>().text = "เกมอื่น ๆ";
                break;
            case SystemLanguage.Turkish:
                base.GetComponent<UILabel>().text = "Den fazla oyun";
                break;
            default:
                base.GetComponent<UILabel>().text = "More Games from";
                break;
        }
    }
}
