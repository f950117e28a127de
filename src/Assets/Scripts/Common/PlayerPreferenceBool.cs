using System;
using UnityEngine;

// A saved bool setting, kept as an int 0/1 in PlayerPrefs under key; a write raises onchange with the new value.
[Serializable]
public class PlayerPreferenceBool
{
    public string key;
    public bool defaultValue;

    public event Action<bool> onchange;

    public PlayerPreferenceBool(string key, bool defaultValue)
    {
        this.key = key;
        this.defaultValue = defaultValue;
    }

    public bool val
    {
        get
        {
            return PlayerPrefs.GetInt(key, defaultValue ? 1 : 0) != 0;
        }
        set
        {
            PlayerPrefs.SetInt(key, value ? 1 : 0);
            PlayerPrefs.Save();
            if (onchange != null)
            {
                onchange(value);
            }
        }
    }
}
