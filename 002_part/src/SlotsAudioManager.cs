using UnityEngine;

/// <summary>
/// Plays the game's sounds. Nothing is played here (no sound on this host).
/// </summary>
public class SlotsAudioManager
{
    private static SlotsAudioManager instance;

    public static SlotsAudioManager Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new SlotsAudioManager();
            }
            return instance;
        }
    }

    public void Play(AudioClip clip)
    {
    }
}
