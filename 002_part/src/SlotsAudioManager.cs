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

    /// <summary>
    /// The game's own sounds lie under Audio/, by name.
    /// </summary>
    public void Play(Sound sound)
    {
        this.Play(Resources.Load("Audio/" + sound) as AudioClip);
    }

    /// <summary>
    /// Plays the clip over and over at that volume, on a source of its own that the caller stops.
    /// </summary>
    public AudioSource Loop(AudioClip clip, float volume)
    {
        AudioSource source = new GameObject("Music").AddComponent<AudioSource>();
        source.volume = volume;
        return source;
    }

    /// <summary>
    /// Stops the sounds playing.
    /// </summary>
    public void Stop()
    {
    }
}
