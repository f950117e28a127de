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
    // Bumped by every PlayLoop/StopLoop of a clip: a delayed start or a fade of an older call gives up.
    private Dictionary<string, int> loopVersions = new Dictionary<string, int>();

    void Awake()
    {
        if (I != null && I != this)
        {
            Destroy(this);
            return;
        }
        I = this;
        DontDestroyOnLoad(gameObject);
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
        if (clip == null || clip.clip == null)
        {
            return;
        }
        int version = NextVersion(clip);
        if (delay > 0f)
        {
            StartCoroutine(StartLoopAfter(clip, version, delay, fade));
        }
        else
        {
            StartLoop(clip, version, fade);
        }
    }

    IEnumerator StartLoopAfter(RefAudioClip clip, int version, float delay, float fade)
    {
        yield return new WaitForSeconds(delay);
        if (loopVersions[Key(clip)] == version)
        {
            StartLoop(clip, version, fade);
        }
    }

    void StartLoop(RefAudioClip clip, int version, float fade)
    {
        AudioSource source = LoopSource(clip);
        if (!source.isPlaying)
        {
            source.clip = clip.clip;
            source.loop = true;
            source.volume = fade > 0f ? 0f : 1f;
            source.Play();
        }
        if (fade > 0f)
        {
            StartCoroutine(Fade(clip, source, version, 1f, fade));
        }
        else
        {
            source.volume = 1f;
        }
    }

    // Fades the loop out over fade seconds, then stops it (fade <= 0: stops it now).
    public void StopLoop(RefAudioClip clip, float fade)
    {
        if (clip == null)
        {
            return;
        }
        int version = NextVersion(clip);
        AudioSource source;
        if (!loops.TryGetValue(Key(clip), out source) || !source.isPlaying)
        {
            return;
        }
        if (fade > 0f)
        {
            StartCoroutine(Fade(clip, source, version, 0f, fade));
        }
        else
        {
            source.Stop();
        }
    }

    // Moves the volume to target over fade seconds (in unscaled time: the pause does not hold it), then
    // stops the loop if the target is 0. A later PlayLoop/StopLoop of the clip ends it.
    IEnumerator Fade(RefAudioClip clip, AudioSource source, int version, float target, float fade)
    {
        float start = source.volume;
        for (float t = 0f; t < fade; t += Time.unscaledDeltaTime)
        {
            if (loopVersions[Key(clip)] != version)
            {
                yield break;
            }
            source.volume = Mathf.Lerp(start, target, t / fade);
            yield return null;
        }
        if (loopVersions[Key(clip)] != version)
        {
            yield break;
        }
        source.volume = target;
        if (target <= 0f)
        {
            source.Stop();
        }
    }

    public void StopLoopNow(RefAudioClip clip)
    {
        StopLoop(clip, 0f);
    }

    int NextVersion(RefAudioClip clip)
    {
        int version;
        loopVersions.TryGetValue(Key(clip), out version);
        version++;
        loopVersions[Key(clip)] = version;
        return version;
    }

    // Loops are told apart by the clip's name.
    static string Key(RefAudioClip clip)
    {
        return clip.name != null ? clip.name : "";
    }

    AudioSource LoopSource(RefAudioClip clip)
    {
        AudioSource source;
        if (!loops.TryGetValue(Key(clip), out source))
        {
            source = gameObject.AddComponent<AudioSource>();
            loops[Key(clip)] = source;
        }
        return source;
    }
}
