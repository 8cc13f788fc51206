/*
 * Routes AudioSources into shared mixer groups held by one persistent AudioMixers object.
 * AssignMixer reads AudioMixers.instance in Start, so the singleton's Awake must run before any
 * AssignMixer starts.
 */
using UnityEngine;
using UnityEngine.Audio;

public class AssignMixer : MonoBehaviour
{
    public enum AudioType
    {
        SFX = 0, Music = 1, SFX2 = 2
    }

    AudioSource audioSource;

    [SerializeField]
    AudioType audioType;

    void Start()
    {
        audioSource = GetComponent<AudioSource>();

        switch (audioType)
        {
            // An unmatched enum value leaves the source's current output group untouched.
            default:
                break;

            case AudioType.SFX:
                audioSource.outputAudioMixerGroup = AudioMixers.instance.sfxMixer;
                break;

            case AudioType.Music:
                audioSource.outputAudioMixerGroup = AudioMixers.instance.musicMixer;
                break;

            case AudioType.SFX2:
                audioSource.outputAudioMixerGroup = AudioMixers.instance.sfx2Mixer;
                break;
        }
    }

}
public class AudioMixers : MonoBehaviour
{
    public static AudioMixers instance;

    public AudioMixerGroup musicMixer, sfxMixer, sfx2Mixer;

    void Awake()
    {
        // The first instance survives scene loads, and any later copy destroys its whole
        // GameObject.
        if(instance == null)
        {
            instance = this;
            DontDestroyOnLoad(gameObject);
        } else
        {
            Destroy(gameObject);
        }
    }
}
