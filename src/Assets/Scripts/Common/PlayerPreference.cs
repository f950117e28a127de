using System;
using UnityEngine;

// A saved int setting: val reads and writes PlayerPrefs under key, defaultValue when nothing is saved.
[Serializable]
public class PlayerPreference
{
    public string key;
    public int defaultValue;

    private Action onChangeActions;

    public PlayerPreference(string key, int defaultValue)
    {
        this.key = key;
        this.defaultValue = defaultValue;
    }

    public int val
    {
        get
        {
            return PlayerPrefs.GetInt(key, defaultValue);
        }
        set
        {
            PlayerPrefs.SetInt(key, value);
            PlayerPrefs.Save();
            if (onChangeActions != null)
            {
                onChangeActions();
            }
        }
    }

    public void addOnChange(Action action)
    {
        onChangeActions += action;
    }
}
