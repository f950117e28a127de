using System.Collections.Generic;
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
        doc.LoadXml(asset.text);
        foreach (XmlNode node in doc.SelectNodes("/resources/string"))
        {
            // as in an Android strings file, an apostrophe is written \'
            texts[node.Attributes["name"].Value] = node.InnerText.Replace("\\'", "'");
        }
    }
}
