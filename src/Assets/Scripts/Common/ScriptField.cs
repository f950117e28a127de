// A serialized reference to an object of the game, set in the scene (e.g. SaveVar's prefSounds).
[System.Serializable]
public class ScriptField<T>
{
    public T f;
}
