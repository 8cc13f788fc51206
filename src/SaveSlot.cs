/*
 * Fills a save slot button with the date, stage name and duck count read from one numbered save
 * file, and on press switches menu screens and passes the slot number to the listeners of
 * LoadButton. Populate must run before PressLoad, because PressLoad acts only when Populate found
 * a file and set hasSave.
 */
using System;
using System.Globalization;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Localization;
using UnityEngine.UI;

public class SaveSlot : Button
{
    /// <summary>
    /// Slot number passed to SaveSystem.Load and to LoadButton listeners; it selects the file
    /// SaveSlot{n}.sav.
    /// </summary>
    [SerializeField] private int saveSlot = 0;
    [SerializeField] private LocalizedString emptyString;

    [Header("UI")]
    [SerializeField] private Text slotNumber;
    [SerializeField] private Text saveTime;
    [SerializeField] private Text saveMap;
    [SerializeField] private Text savedDucks;
    [SerializeField] private StageName stageNames;

    [SerializeField] private GameObject screenToDeactivate;
    [SerializeField] private GameObject screenToDeactivate2;
    [SerializeField] private GameObject screenToActivate;

    public UnityEvent<int> LoadButton;

    private int savedDucksNumber = -1;
    private int maxDucks = -1;
    private bool hasSave = false;

    public void Populate()
    {
        var data = new GameData();
        if (SaveSystem.Load(ref data, saveSlot))
        {
            var localizedTime = "";
            print(data.saveDate);
            // saveDate is read as DateTime ticks, and zero or less leaves the time blank. The "g"
            // format gives the short date and short time of the selected locale's culture.
            if (data.saveDate > 0)
            {
                var cultureInfo = UnityEngine.Localization.Settings.LocalizationSettings.SelectedLocale.Identifier.CultureInfo;
                localizedTime = new DateTime(data.saveDate).ToString("g", cultureInfo);
            }
            else
                localizedTime = "";
            saveTime.text = localizedTime;
            saveMap.text = stageNames.GetName(data.stageID).GetLocalizedString();
            if (data.maxDucks > 0)
            {
                // Both counts are shown one higher than stored: with 4 entries in inSceneDucks and
                // maxDucks 9, the text reads 5/10.
                savedDucks.text = string.Format("{0}/{1}", data.inSceneDucks.Count + 1, data.maxDucks + 1);
            }
            else
            {
                savedDucks.text = "";
            }
            hasSave = true;
        }
        else
        {
            saveTime.text = "";
            saveMap.text = emptyString.GetLocalizedString();
            savedDucks.text = "";
            hasSave = false;
        }
    }
    public void PressLoad()
    {
        if (hasSave)
        {
            screenToActivate.SetActive(true);
            screenToDeactivate.SetActive(false);
            screenToDeactivate2.SetActive(false);
            LoadButton?.Invoke(saveSlot);
        }
    }
    public void LoadSave()
    {
        // Unlike PressLoad, this invokes listeners even when the slot holds no save, and it
        // switches no screens.
        LoadButton?.Invoke(saveSlot);
    }
}
