// A text of the game named by its key in the strings file; str gives the text.
[System.Serializable]
public class TranslatedString
{
    public string key;

    public TranslatedString(string key)
    {
        this.key = key;
    }

    public string str
    {
        get
        {
            return TextManager.translate[key];
        }
    }
}
