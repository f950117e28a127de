using System.Collections.Generic;
using System.Text;
using System.Xml;
using UnityEngine;

// The game's texts by key: TextManager.translate["app_name"].
// They come from Resources/strings_en (an Android strings.xml: <resources><string name="key">text</string>...),
// read on first use. A missing key gives the key itself and a warning.
public class TextManager
{
    public static readonly TextManager translate = new TextManager("strings_en");

    private string resourcePath;
    private Dictionary<string, string> texts;

    private TextManager(string resourcePath)
    {
        this.resourcePath = resourcePath;
    }

    public string this[string key]
    {
        get
        {
            if (texts == null)
            {
                Load();
            }
            string text;
            if (key != null && texts.TryGetValue(key, out text))
            {
                return text;
            }
            Debug.LogWarning("TextManager: no text for key \"" + key + "\" in " + resourcePath);
            return key;
        }
    }

    private void Load()
    {
        texts = new Dictionary<string, string>();
        TextAsset asset = Resources.Load<TextAsset>(resourcePath);
        if (asset == null)
        {
            Debug.LogError("TextManager: strings file " + resourcePath + " not found in Resources");
            return;
        }
        XmlDocument doc = new XmlDocument();
        try
        {
            doc.LoadXml(asset.text);
        }
        catch (XmlException e)
        {
            Debug.LogError("TextManager: " + resourcePath + " is not valid XML: " + e.Message);
            return;
        }
        foreach (XmlNode node in doc.SelectNodes("/resources/string"))
        {
            XmlAttribute name = node.Attributes["name"];
            if (name == null)
            {
                continue;
            }
            texts[name.Value] = Unescape(node.InnerText);
        }
    }

    // Android rules: surrounding double quotes keep the text as it is, otherwise runs of
    // white space become one space; \n \t \' \" \\ \@ \? and \uXXXX are escapes.
    private static string Unescape(string raw)
    {
        string s = raw.Trim();
        bool quoted = s.Length >= 2 && s[0] == '"' && s[s.Length - 1] == '"';
        if (quoted)
        {
            s = s.Substring(1, s.Length - 2);
        }
        StringBuilder sb = new StringBuilder();
        bool lastWasSpace = false;
        for (int i = 0; i < s.Length; i++)
        {
            char c = s[i];
            if (c == '\\' && i + 1 < s.Length)
            {
                char n = s[++i];
                lastWasSpace = false;
                switch (n)
                {
                    case 'n':
                        sb.Append('\n');
                        break;
                    case 't':
                        sb.Append('\t');
                        break;
                    case 'u':
                        if (i + 4 < s.Length)
                        {
                            sb.Append((char)System.Convert.ToInt32(s.Substring(i + 1, 4), 16));
                            i += 4;
                        }
                        break;
                    default:
                        sb.Append(n);
                        break;
                }
            }
            else if (!quoted && char.IsWhiteSpace(c))
            {
                if (!lastWasSpace)
                {
                    sb.Append(' ');
                }
                lastWasSpace = true;
            }
            else
            {
                sb.Append(c);
                lastWasSpace = false;
            }
        }
        return sb.ToString();
    }
}
