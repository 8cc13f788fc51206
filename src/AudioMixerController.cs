using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.SceneManagement;

/// <summary>
/// Class for controlling audio mixers, for fade
/// </summary>
public class AudioMixerController : MonoBehaviour
{
    AudioMixerGroup sfxMixer;
    float startingVolume;
    float minVolume;
    float fadeCounter;
    float fadeDuration;
    FadeStatus fadeStatus;
    // Start is called before the first frame update
    void Start()
    {
        //CONVERT TO DECIBEL VALUE
        minVolume = Mathf.Log10(0.001f) * 20f;
        //LOADS FROM AUDIO MIXER INSTANCE
        sfxMixer = AudioMixers.instance.sfxMixer;
        enabled = false;
    }
    //LOADS CURRENT VOLUME FOR DYNAMIC FADE
    void LoadStartingVolume()
    {
        // The exposed parameter must be named "SFXVolume" on the mixer.
        sfxMixer.audioMixer.GetFloat("SFXVolume", out startingVolume);
    }
    /// <summary>
    /// Start fade down on desired ducation
    /// </summary>
    /// <param name="duration"></param>
    public void StartFadeDown(float duration)
    {
        LoadStartingVolume();
        StartFade(FadeStatus.FadeDown, duration);
    }
    /// <summary>
    /// Start fade up on desired duration
    /// </summary>
    /// <param name="duration"></param>
    public void StartFadeUp(float duration)
    {
        StartFade(FadeStatus.FadeUp, duration);
    }
    //STARTS FADE AND ACTIVATES SCRIPT UPDATE, RESET ENUM KEY AND DURATION TIMER
    void StartFade(FadeStatus fadeType, float duration)
    { 
        fadeDuration = duration;
        fadeStatus = fadeType;
        fadeCounter = 0;
        // Enabling the component starts the per-frame fade, and the component disables itself when
        // the fade ends.
        enabled = true;
    }
    // Update is called once per frame
    void Update()
    {
        //TIMER CLOCK
        fadeCounter += Time.deltaTime;
        //REMAP FROM 0 TO 1
        float remapCounter = (Mathf.Min(fadeCounter / fadeDuration, 1f));
        float newVolume = 0;
        //IF FADE DOWN PROCEED
        if (fadeStatus == FadeStatus.FadeDown)
        {
            newVolume = Mathf.Lerp(startingVolume, minVolume, remapCounter);
        }
        //IF FADE UP PROCEED
        else if (fadeStatus == FadeStatus.FadeUp)
        {
            newVolume = Mathf.Lerp(minVolume, startingVolume, remapCounter);
        }
        //APPLIES NEW VOLUME, IF FADE ENDED RESET ENUM AND SCRIPT
        sfxMixer.audioMixer.SetFloat("SFXVolume", newVolume);
        // On the final frame the target volume has just been written, then the component switches
        // itself off.
        if(remapCounter == 1)
        {
            fadeStatus = FadeStatus.Inactive;
            enabled = false;
        }
        
    }
}
