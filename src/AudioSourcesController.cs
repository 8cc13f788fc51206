using UnityEngine;

/// <summary>
/// Component that controls a group of audio sources
/// </summary>

public class AudioSourcesController : MonoBehaviour
{
    #region Variables
    [SerializeField]
    AudioSource[] audioSources;
    
    float[] startingVolumes;
    float fadeCounter;
    float fadeDuration;
    FadeStatus fadeStatus;
    /// <summary>
    /// LoadVolumesOnAwake records the inspector volumes as fade-up targets.
    /// </summary>
    float[] startingEnviroAudioVolumes;

    /// <summary>
    /// if sources should be faded up starting from their current volume
    /// </summary>
    public bool LoadVolumesOnAwake;
    /// <summary>
    /// if the sources should be axed to zero palyed
    /// </summary>
    public bool SetZeroVolumesOnAwake;
    #endregion
    
    void Awake()
    {
        // The array is sized once in Awake, so audioSources must not change length afterwards.
        startingVolumes = new float[audioSources.Length];
        if(LoadVolumesOnAwake)
        { LoadStartingVolume(); }
        // Zeroing comes after loading, so the recorded volumes survive as the targets of a later
        // fade up.
        if(SetZeroVolumesOnAwake)
        {
            for (int i = 0; i < audioSources.Length; i++)
            {
                audioSources[i].volume = 0;
            }
        }
    }

    
    void LoadStartingVolume()
    {
        //LOADS ALL SOURCES VOLUMES
        for (int i = 0; i < audioSources.Length; i++)
        {
            startingVolumes[i] = audioSources[i].volume;
        }
    }
    /// <summary>
    /// Activates FadeDown for sources group
    /// </summary>
    /// <param name="duration"></param>
    public void StartFadeDown(float duration)
    {
        // Current volumes are captured at the start of each fade down, so the next fade up returns
        // to them.
        LoadStartingVolume();
        StartFade(FadeStatus.FadeDown, duration);
    }
    /// <summary>
    /// Activates FadeUp for sources group
    /// </summary>
    /// <param name="duration"></param>
    /// <param name="maxVolume"></param>
    public void StartFadeUp(float duration, float maxVolume = 0f)
    {
        //OVERWRITE STARTING VOLUMES WITH FIXED MAX VOLUME
        if (maxVolume > 0)
        {
            for (int i = 0; i < audioSources.Length; i++)
            {
                startingVolumes[i] = maxVolume;
            }
        }
        
        StartFade(FadeStatus.FadeUp, duration);
    }
    void StartFade(FadeStatus fadeType, float duration)
    {
        fadeDuration = duration;
        fadeStatus = fadeType;
        fadeCounter = 0;
        enabled = true;
    }
    void Update()
    {
        fadeCounter += Time.deltaTime;
        // The clamp to 1 lets the equality check end the fade. A zero duration finishes in one
        // frame.
        float remapCounter = Mathf.Min(fadeCounter / fadeDuration, 1);

        if (fadeStatus == FadeStatus.FadeDown)
        {
            for (int i = 0; i < audioSources.Length; i++)
            {
                audioSources[i].volume = Mathf.Lerp(startingVolumes[i], 0f, remapCounter);
            }
        }
        else if (fadeStatus == FadeStatus.FadeUp)
        {
            for (int i = 0; i < audioSources.Length; i++)
            {
                audioSources[i].volume = Mathf.Lerp(0, startingVolumes[i], remapCounter);
            }
        }

        if(remapCounter == 1)
        {
            fadeStatus = FadeStatus.Inactive;
            enabled = false;
        }
    }
}
