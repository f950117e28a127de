/*
 * Shows one of two sprites according to a stored boolean preference and inverts that preference on
 * click; the sprites are updated by the change callback, not by the click itself.
 */
using UnityEngine;

[System.Serializable]
public class FieldPlayerPrefBool : ScriptField<PlayerPreferenceBool> {
}

public class SoundCheckBox : MonoBehaviour {



    public FieldPlayerPrefBool pb;

    public UISprite sprite1;
    public UISprite sprite2;
    // Use this for initialization
    void Start()
    {
        sprite1.enabled = pb.f.val;
        sprite2.enabled = !pb.f.val;
        pb.f.onchange += delegate(bool obj)
        {
            sprite1.enabled = obj;
            sprite2.enabled = !obj;

        };
    }

    void OnClick()
    {
        pb.f.val = !pb.f.val;


    }

}
