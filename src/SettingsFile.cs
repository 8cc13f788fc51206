/*
 * Holds the live settings values, saves them through SaveSystem, and restores them on Load,
 * falling back to fixed defaults when no settings file exists.
 */
using UnityEngine;

public class SettingsFile : MonoBehaviour
{
    public float musicVolume = 1;
    public float sfxVolume = 1;
    public int resIndex = -1;
    public int maxRes = 0;
    public int vSyncIndex = 1;
    public bool windowed = false;
    public bool showNamed = true;
    public bool cinematicCameraFix = false;
    public bool cinematicCamera = true;
    public int languageIndex = -1;

    public void Save()
    {
        SaveSystem.SaveSettings(this);
    }

    public void Load()
    {
        var data = new SettingsData();
        if (SaveSystem.LoadSettings(ref data))
        {
            musicVolume = data.musicVolume;
            sfxVolume = data.sfxVolume;
            resIndex = data.resIndex;
            maxRes = data.maxRes;
            vSyncIndex = data.vSyncIndex;
            windowed = data.windowed;
            showNamed = data.showNamed;
            cinematicCameraFix = data.cinematicCameraFix;
            // When the stored cinematicCameraFix is false, the stored cinematicCamera is ignored
            // and both are set true. The camera is thus turned on once, and the flag lets later
            // saved choices be kept.
            if (cinematicCameraFix)
                cinematicCamera = data.cinematicCamera;
            else
            {
                cinematicCameraFix = true;
                cinematicCamera = true;
            }
            languageIndex = data.languageIndex;

        }
        else
        {
            // These defaults match the field initialisers except cinematicCameraFix, which becomes
            // true so the next save keeps the camera choice.
            musicVolume = 1;
            sfxVolume = 1;
            resIndex = -1;
            maxRes = 0;
            vSyncIndex = 1;
            windowed = false;
            showNamed = true;
            cinematicCameraFix = true;
            cinematicCamera = true;
            languageIndex = -1;
        }
    }
}
