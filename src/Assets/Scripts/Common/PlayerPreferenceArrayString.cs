using System;
using UnityEngine;

// Saved strings indexed by level number, one PlayerPrefs entry per index (key_index),
// defaultValue where none is saved. A write raises onchange(index, new value) and the addOnChange actions.
[Serializable]
public class PlayerPreferenceArrayString
{
    public string key;
    public string defaultValue;

    public event Action<int, string> onchange;
    private Action onChangeActions;

    public PlayerPreferenceArrayString(string key, string defaultValue)
    {
        this.key = key;
        this.defaultValue = defaultValue;
    }

    public string this[int index]
    {
        get
        {
            return PlayerPrefs.GetString(key + "_" + index, defaultValue);
        }
        set
        {
            PlayerPrefs.SetString(key + "_" + index, value);
            PlayerPrefs.Save();
            if (onchange != null)
            {
                foreach (Action<int, string> listener in onchange.GetInvocationList())
                {
                    // the listener of a script destroyed with its scene is dropped
                    UnityEngine.Object owner = listener.Target as UnityEngine.Object;
                    if (!ReferenceEquals(owner, null) && owner == null)
                        onchange -= listener;
                    else
                        listener(index, value);
                }
            }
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
