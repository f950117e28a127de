/*
 * Plays a looping music clip while this object is enabled and the sound preference is on, and
 * follows that preference while enabled: switching it off stops the loop at once, switching it
 * back on starts it again.
 */
using UnityEngine;

public class MusicControl : MonoBehaviour
{
    public RefAudioClip music;

    public void OnEnable()
    {
        Debug.Log("enabled");
        if (SaveVar.Instance.prefSounds.val)
        {
            this.Play();
        }
        SaveVar.Instance.prefSounds.onchange += onchange;
    }

    public void OnDisable()
    {
        Debug.Log("disabled");
        SoundEventManager.I.StopLoop(music,-1f);
        // Unsubscribing here pairs with the subscription in OnEnable, keeping one handler per
        // enable.
        SaveVar.Instance.prefSounds.onchange -= onchange;
    }

    public void Play()
    {
        SoundEventManager.I.PlayLoop(this.music, 0f, 0f);
    }

    private void onchange(bool b)
    {
        Debug.Log("onchange : " + b);
        if (this.gameObject)
        {
            if (b)
            {
                this.Play();
            }
            else
            {
                SoundEventManager.I.StopLoopNow(this.music);
            }
        }
    }
}
