using Holoville.HOTween;
using UnityEngine;
using UnityEngine.Audio;

/// <summary>
/// Changes the music: what plays stops, and the new music plays once, or loops on the mixer group
/// fading in over fadeTime seconds. It is done at once; the fade goes on.
/// </summary>
public class ChangeMusicOperation : Operation
{
    private readonly SimpleMachineFeature feature;
    private readonly AudioClip music;
    private readonly float fadeTime;
    private readonly AudioMixerGroup mixer;
    private readonly bool loop;

    public ChangeMusicOperation(SimpleMachineFeature feature, AudioClip music, float fadeTime, AudioMixerGroup mixer, bool loop)
    {
        this.feature = feature;
        this.music = music;
        this.fadeTime = fadeTime;
        this.mixer = mixer;
        this.loop = loop;
    }

    public override void Execute(MonoBehaviour owner)
    {
        SlotsAudioManager sound = this.feature.Root.Sound;
        sound.Stop();
        if (this.loop)
        {
            AudioSource source = sound.Loop(this.music, 0f);
            source.outputAudioMixerGroup = this.mixer;
            HOTween.To(source, this.fadeTime, new TweenParms().Prop("volume", 1f));
        }
        else
        {
            sound.Play(this.music);
        }
        Complete();
    }
}
