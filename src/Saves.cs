/*
 * Keeps one persistent holder of the game, settings and ducks state objects, reached through the
 * static instance that SettingsManager and StageManager call.
 */
using UnityEngine;

public class Saves : MonoBehaviour
{
    public static Saves instance;
    [SerializeField] private SaveFile gameSave;
    [SerializeField] private SettingsFile settingsSave;
    [SerializeField] private DucksFile ducksSave;

    private void Awake()
    {
        // Only the first instance claims the static field and is kept across scene loads.
        if(instance == null)
        {
            instance = this;
            DontDestroyOnLoad(this.gameObject);
        }
        else
        {
            Debug.Log("A Save Manager already exists. Destroying this one");
        }
    }


    public SaveFile GetSave()
    {
        return gameSave;
    }
    public SettingsFile GetSettings()
    {
        return settingsSave;
    }
    public DucksFile GetDucks()
    {
        return ducksSave;
    }
}
