/*
 * Serializable copy of SettingsFile's fields that SaveSystem writes to and reads from
 * Settings.sav; SettingsFile.Load copies the values back.
 */
using System;
using UnityEngine;
using System.Runtime.Serialization.Formatters.Binary;

[Serializable]
public class SettingsData
{
    public float musicVolume = 1;
    public float sfxVolume = 1;
    /// <summary>
    /// -1 marks that no resolution was chosen; SettingsManager then uses the current screen mode's
    /// entry.
    /// </summary>
    public int resIndex = -1;
    public int maxRes = 0;
    public int vSyncIndex = 1;
    public bool windowed = false;
    public bool showNamed = true;
    public bool cinematicCameraFix = false;
    public bool cinematicCamera = true;
    public int languageIndex = -1;

    /// <summary>
    /// The empty constructor gives the placeholder that SettingsFile.Load passes by ref before a
    /// successful load replaces it.
    /// </summary>
    public SettingsData() { }
    public SettingsData(SettingsFile settingsToSave)
    {
        musicVolume = settingsToSave.musicVolume;
        sfxVolume = settingsToSave.sfxVolume;
        resIndex = settingsToSave.resIndex;
        maxRes = settingsToSave.maxRes;
        vSyncIndex = settingsToSave.vSyncIndex;
        windowed = settingsToSave.windowed;
        showNamed = settingsToSave.showNamed;
        cinematicCameraFix = settingsToSave.cinematicCameraFix;
        cinematicCamera = settingsToSave.cinematicCamera;
        languageIndex = settingsToSave.languageIndex;
    }
}
