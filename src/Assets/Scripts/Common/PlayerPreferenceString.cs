using System;
using UnityEngine;

// A saved string setting: val reads and writes PlayerPrefs under key, defaultValue when nothing is saved.
[Serializable]
public class PlayerPreferenceString
{
    public string key;
    public string defaultValue;

    public PlayerPreferenceString(string key, string defaultValue)
    {
        this.key = key;
        this.defaultValue = defaultValue;
    }

    public string val
    {
        get
        {
            return PlayerPrefs.GetString(key, defaultValue);
        }
        set
        {
            PlayerPrefs.SetString(key, value);
            PlayerPrefs.Save();
        }
    }
}
