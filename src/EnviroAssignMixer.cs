using UnityEngine;
using Enviro;
//ASSIGNS ENVIRO SOUNDS TO SFX MIXER
public class EnviroAssignMixer : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        // Ambient, weather and thunder clips all go through the SFX group, so SFX fades affect
        // them too.
        foreach (EnviroAudioClip clip in EnviroManager.instance.Audio.Settings.ambientClips)
        {
            clip.audioMixerGroup = AudioMixers.instance.sfxMixer;
        }
        foreach (EnviroAudioClip clip in EnviroManager.instance.Audio.Settings.weatherClips)
        {
            clip.audioMixerGroup = AudioMixers.instance.sfxMixer;
        }
        foreach (EnviroAudioClip clip in EnviroManager.instance.Audio.Settings.thunderClips)
        {
            clip.audioMixerGroup = AudioMixers.instance.sfxMixer;
        }
    }
}
