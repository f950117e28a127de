using UnityEngine;

// A sound of the game, named; clip is what SoundEventManager plays.
[System.Serializable]
public class RefAudioClip
{
    public string name;
    public AudioClip clip;

    // A blank placeholder clip of that name (the game's sounds are not shipped here).
    public RefAudioClip(string name)
    {
        this.name = name;
        clip = new AudioClip(name);
    }
}
