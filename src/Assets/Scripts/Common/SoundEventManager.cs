using System.Collections;
using System.Collections.Generic;
using UnityEngine;

// Plays the game's sounds: one-shot effects on a shared AudioSource, each loop on its own AudioSource.
// It lives in the Menu scene and is kept across scenes. Muting is the callers' job (prefSounds).
public class SoundEventManager : MonoBehaviour
{
    public static SoundEventManager I;

    private AudioSource effects;
    private Dictionary<string, AudioSource> loops = new Dictionary<string, AudioSource>();

    void Awake()
    {
        if (I != null && I != this)
        {
            Destroy(this);
            return;
        }
        I = this;
        DontDestroyOnLoad(gameObject);
        // One source serves all one-shots; PlayOneShot lets them overlap.
        effects = gameObject.AddComponent<AudioSource>();
    }

    public void Play(RefAudioClip clip)
    {
        Play(clip, 0f);
    }

    public void Play(RefAudioClip clip, float delay)
    {
        if (clip == null || clip.clip == null)
        {
            return;
        }
        if (delay > 0f)
        {
            StartCoroutine(PlayAfter(clip, delay));
        }
        else
        {
            effects.PlayOneShot(clip.clip);
        }
    }

    IEnumerator PlayAfter(RefAudioClip clip, float delay)
    {
        yield return new WaitForSeconds(delay);
        effects.PlayOneShot(clip.clip);
    }

    // Plays the clip in a loop after delay, its volume rising from 0 over fade seconds (fade <= 0: at once).
    public void PlayLoop(RefAudioClip clip, float delay, float fade)
    {
        if (clip != null && clip.clip != null)
        {
            StartCoroutine(StartLoop(clip, delay, fade));
        }
    }

    IEnumerator StartLoop(RefAudioClip clip, float delay, float fade)
    {
        if (delay > 0f)
        {
            yield return new WaitForSeconds(delay);
        }
        AudioSource source;
        // Loops are keyed by clip.name, so two clips with the same name share one source and the
        // later clip replaces the earlier.
        if (!loops.TryGetValue(clip.name, out source))
        {
            source = gameObject.AddComponent<AudioSource>();
            loops[clip.name] = source;
        }
        source.clip = clip.clip;
        source.loop = true;
        // A loop that is already playing is not restarted, but its volume still starts again from
        // 0.
        if (!source.isPlaying)
        {
            source.Play();
        }
        yield return Fade(source, 0f, 1f, fade);
    }

    // Fades the loop out over fade seconds, then stops it (fade <= 0: stops it now).
    public void StopLoop(RefAudioClip clip, float fade)
    {
        AudioSource source;
        if (clip != null && loops.TryGetValue(clip.name, out source) && source.isPlaying)
        {
            StartCoroutine(Fade(source, source.volume, 0f, fade));
        }
    }

    public void StopLoopNow(RefAudioClip clip)
    {
        StopLoop(clip, 0f);
    }

    // Moves the volume from start to target over fade seconds, in unscaled time (the pause does not hold it);
    // a loop faded to 0 stops. A fade gives up when a later fade or play of the loop has set the volume.
    IEnumerator Fade(AudioSource source, float start, float target, float fade)
    {
        // With fade <= 0 the loop body never runs and the volume jumps straight to target.
        for (float t = 0f; t < fade; t += Time.unscaledDeltaTime)
        {
            float volume = Mathf.Lerp(start, target, t / fade);
            source.volume = volume;
            yield return null;
            // Example: a 2 s fade-out has set 0.5 when a PlayLoop fade sets 0. The fade-out then
            // sees 0, not 0.5, and quits without stopping the loop.
            if (source.volume != volume)
            {
                yield break;
            }
        }
        source.volume = target;
        if (target <= 0f)
        {
            source.Stop();
        }
    }
}
