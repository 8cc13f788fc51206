/*
 * Connects the settings menu controls to the saved settings and to the engine. Start lists the
 * display resolutions in a dropdown, then LoadSettings reads the settings file and pushes each
 * value into the mixer, screen, locale and UI controls. Each setter applies one change right away,
 * stores it on the shared SettingsFile from Saves.instance, and writes the file unless called with
 * saveSettings false; the one-argument overloads always save. Saves.instance and
 * AudioMixers.instance must exist before Start runs.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Audio;
using UnityEngine.Localization;
using UnityEngine.Localization.Settings;

public class SettingsManager : MonoBehaviour
{
    [SerializeField] private string musicVolumeID = "MusicVolume";
    [SerializeField] private string sfxVolumeID = "SFXVolume";
    [SerializeField] private string sfx2VolumeID = "SFX2Volume";

    [Header("Audio")]
    [SerializeField] private AudioMixer audioMixer;

    [Header("UI")]
    [SerializeField] private Slider musicSlider;
    [SerializeField] private Slider sfxSlider;
    [SerializeField] private Toggle fullscreenToggle;
    [SerializeField] private CustomToggle fullscreenCustomToggle;
    [SerializeField] private Toggle showNamesToggle;
    [SerializeField] private CustomToggle showNamesCustomToggle;
    [SerializeField] private Toggle cinematicCameraToggle;
    [SerializeField] private CustomToggle cinematicCameraCustomToggle;
    [SerializeField] private Dropdown resolutionsDropdown;
    [SerializeField] private Dropdown vSyncDropdown;
    [SerializeField] private LocalizedString[] vSyncSettings;

    Resolution[] resolutions;
    /// <summary>
    /// Number of resolutions found at start. It is stored beside resIndex so a saved index is
    /// reused only while the list length is unchanged.
    /// </summary>
    int maxRes = 0;

    AudioMixerGroup sfxGroup;
    AudioMixerGroup musicGroup;

    private void Start()
    {
        resolutionsDropdown.ClearOptions();
        List<string> options = new List<string>();

        resolutions = Screen.resolutions;
        maxRes = resolutions.Length;

        // Stays 0 when no listed mode matches the current resolution's width, height and refresh
        // rate; when several match, the last one wins.
        int currentResolutionIndex = 0;
        for (int i = 0; i < resolutions.Length; i++)
        {
            string option = resolutions[i].width.ToString() + "x" + 
                            resolutions[i].height.ToString() + "@" +
                            resolutions[i].refreshRate.ToString() + "Hz";
            options.Add(option);

            if (resolutions[i].width == Screen.currentResolution.width &&
                resolutions[i].height == Screen.currentResolution.height &&
                resolutions[i].refreshRate == Screen.currentResolution.refreshRate)
                currentResolutionIndex = i;
        }

        resolutionsDropdown.AddOptions(options);
        resolutionsDropdown.RefreshShownValue();

        musicGroup = AudioMixers.instance.musicMixer;
        sfxGroup = AudioMixers.instance.sfxMixer;

        LoadSettings(currentResolutionIndex);
    }

    public void OpenSettings()
    {
        var settings = Saves.instance.GetSettings();
        fullscreenToggle.isOn = settings.windowed;
        showNamesToggle.isOn = settings.showNamed;
        cinematicCameraToggle.isOn = settings.cinematicCamera;
    }

    public void LoadSettings(int currentResolutionIndex)
    {
        var settings = Saves.instance.GetSettings();
        // Load runs before any value is read, so the controls show either the file's values or the
        // defaults. The locale is set in a coroutine because it must wait for localization to
        // initialize.
        settings.Load();
        StartCoroutine(SetLanguage(settings));

        // A saved index is dropped when none was chosen or the resolution count changed. For
        // example, with 12 modes at save time and 10 found now, the current mode's index is used.
        if (settings.resIndex == -1 || settings.maxRes != maxRes)
            resolutionsDropdown.value = currentResolutionIndex;
        else
            resolutionsDropdown.value = settings.resIndex;
        fullscreenToggle.isOn = settings.windowed;
        // Each CustomToggle is refreshed right after its Toggle changes, so its display follows
        // the new value.
        fullscreenCustomToggle.ForceUpdate();
        // Volumes go to the mixer with saveSettings false, since the values just came from the
        // file.
        SetMusicVolume(settings.musicVolume);
        SetSFXVolume(settings.sfxVolume);
        musicSlider.value = settings.musicVolume;
        sfxSlider.value = settings.sfxVolume;
        showNamesToggle.isOn = settings.showNamed;
        showNamesCustomToggle.ForceUpdate();
        cinematicCameraToggle.isOn = settings.cinematicCamera;
        cinematicCameraCustomToggle.ForceUpdate();
        vSyncDropdown.value = settings.vSyncIndex;
    }

    public void SetFullscreen(bool isFullscreen, bool saveSettings)
    {
        // The argument means windowed: true turns full screen off and is stored as windowed,
        // matching how LoadSettings feeds the windowed value into this toggle.
        Screen.fullScreen = !isFullscreen;
        Saves.instance.GetSettings().windowed = isFullscreen;
        if (saveSettings)
            Saves.instance.GetSettings().Save();
    }
    public void SetFullscreen(bool isFullscreen)
    {
        SetFullscreen(isFullscreen, true);
    }

    public void SetNames(bool showNames, bool saveSettings)
    {
        Saves.instance.GetSettings().showNamed = showNames;
        // Listeners get the arguments CHANGE and NoName only when a DuckUIManager instance exists;
        // the setting is stored either way.
        if (DuckUIManager.instance != null)
            DuckUIManager.instance.OnDuckNameChanged?.Invoke("CHANGE", "NoName");
        if (saveSettings)
            Saves.instance.GetSettings().Save();
    }
    public void SetNames(bool showNames)
    {
        SetNames(showNames, true);
    }

    /// <summary>
    /// This setter has no saveSettings overload, so every change is written at once.
    /// </summary>
    public void SetCinematicCamera(bool useCinematicCamera)
    {
        Saves.instance.GetSettings().cinematicCamera = useCinematicCamera;
        Saves.instance.GetSettings().Save();
    }

    public void SetMusicVolume(float volume, bool saveSettings)
    {
        // Maps the slider value through 20 times the natural log before setting the mixer
        // parameter named by musicVolumeID: 1 gives 0, and 0.5 gives about -13.9.
        float volFloat = Mathf.Log(volume) * 20;
        musicGroup.audioMixer.SetFloat(musicVolumeID, volFloat);
        Saves.instance.GetSettings().musicVolume = volume;
        if (saveSettings)
            Saves.instance.GetSettings().Save();
    }
    public void SetMusicVolume(float volume)
    {
        SetMusicVolume(volume, true);
    }
    public void SetSFXVolume(float volume , bool saveSettings)
    {
        float volFloat = Mathf.Log(volume) * 20;
        // The same value drives both SFX parameters on the SFX group's mixer.
        sfxGroup.audioMixer.SetFloat(sfxVolumeID, volFloat);
        sfxGroup.audioMixer.SetFloat(sfx2VolumeID, volFloat);
        Saves.instance.GetSettings().sfxVolume = volume;
        if (saveSettings)
            Saves.instance.GetSettings().Save();
    }
    public void SetSFXVolume(float volume)
    {
        SetSFXVolume(volume, true);
    }
    public void SetResolution(int resolutionIndex, bool saveSettings)
    {
        // resolutionIndex indexes the list built in Start, so it must be below maxRes. The current
        // full-screen state is kept.
        Resolution resolution = resolutions[resolutionIndex];
        Screen.SetResolution(resolution.width, resolution.height, Screen.fullScreen);
        Saves.instance.GetSettings().resIndex = resolutionIndex;
        Saves.instance.GetSettings().maxRes = maxRes;
        if (saveSettings)
            Saves.instance.GetSettings().Save();
    }
    public void SetResolution(int resolutionIndex)
    {
        SetResolution(resolutionIndex, true);
    }
    public void SetVsync(int vSyncIndex, bool saveSettings)
    {
        // The index is used directly as the vSync count: 0 turns vSync off, 1 waits for every
        // vertical blank, and 2 waits for every second one.
        QualitySettings.vSyncCount = vSyncIndex;
        Saves.instance.GetSettings().vSyncIndex = vSyncIndex;
        if (saveSettings)
            Saves.instance.GetSettings().Save();
    }
    public void SetVsync(int vSyncIndex)
    {
        SetVsync(vSyncIndex, true);
    }
    public void SetLanguage(int languageIndex)
    {
        // languageIndex indexes AvailableLocales.Locales. Unlike the coroutine, this method saves
        // the choice at once.
        LocalizationSettings.SelectedLocale = LocalizationSettings.AvailableLocales.Locales[languageIndex];
        Saves.instance.GetSettings().languageIndex = languageIndex;
        Saves.instance.GetSettings().Save();
    }

    IEnumerator SetLanguage(SettingsFile settings)
    {
        
        yield return LocalizationSettings.InitializationOperation;

        // -1 means no language was chosen, which leaves the locale that the localization system
        // selected.
        if (settings.languageIndex != -1)
            LocalizationSettings.SelectedLocale = LocalizationSettings.AvailableLocales.Locales[settings.languageIndex];
    }
}
