/*
 * Checks which Steam DLCs are installed, then drives the set-selection toggles and the store
 * overlay from that result. DLC assets pair a DLCs value with a Steam app id. PopulateDLCs
 * rebuilds the activeDLCs lookup from these assets, and CheckDLC and the toggle setup then read
 * it. A DLC value with no entry counts as not owned, and the two-argument CheckDLC opens the store
 * page instead of continuing.
 */
using Steamworks;
using System;
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "New DLC", menuName = "PPD/DLC")]
public class DLC : ScriptableObject
{
    [SerializeField]
    private DLCs dlc;

    [SerializeField]
    private uint steamAppId;

    public DLCs GetDLCEnum() { return dlc; }
    public uint GetSteamAppID() { return steamAppId; }
}

public class DLCManager : MonoBehaviour
{
    [SerializeField, Header("DLCs")]
    private List<DLC> supportedDLCs = new List<DLC>();

    private Dictionary<DLCs, bool> activeDLCs = new Dictionary<DLCs, bool>();

    [Serializable]
    private class DLCUIToggles
    {
        public DLCs dlcID;
        public SetToggle dlcToggle;
    }

    [Serializable]
    private class DLCUIStage
    {
        public DLCs dlcID;
    }

    [Header("Base Set")]
    [SerializeField]
    private DLCUIToggles baseSet;

    [Header("Seasonal Set")]
    [SerializeField]
    private SetToggle seasonalSetToggle;

    [SerializeField]
    private DuckSet seasonalSet;

    [SerializeField]
    private DLCUIToggles[] toggles;

    [SerializeField]
    private DLCUIStage[] stages;

    public void PopulateDLCs()
    {
        //New toggle system
        baseSet.dlcToggle.GetToggle().isOn = false;
        seasonalSetToggle.GetToggle().isOn = false;

        for (int i = 0; i < toggles.Length; i++)
        {
            toggles[i].dlcToggle.GetToggle().isOn = false;
        }

        for (int i = 0; i < stages.Length; i++)
        {

        }

        // Clearing first lets PopulateDLCs run again. Dictionary.Add throws on a repeated key, so
        // two assets sharing one DLCs value would fail here.
        activeDLCs.Clear();

        foreach (DLC dlc in supportedDLCs)
        {
            bool hasDLC = false;

            hasDLC = SteamApps.BIsDlcInstalled(new AppId_t(dlc.GetSteamAppID()));

            activeDLCs.Add(dlc.GetDLCEnum(), hasDLC);
        }

        //New toggle system
        baseSet.dlcToggle.Setup(true);

        for (int i = 0; i < toggles.Length; i++)
        {
            // The indexer throws KeyNotFoundException if a toggle names a DLC that is absent from
            // supportedDLCs.
            toggles[i].dlcToggle.Setup(activeDLCs[toggles[i].dlcID]);
        }

        for (int i = 0; i < stages.Length; i++)
        {

        }

        SeasonalSetSetup();

        // Listeners receive the current added sets only after every toggle has been configured.
        SetsManager.instance.OnModifiedSets?.Invoke(SetsManager.instance.GetAddedSets());
    }

    private void SeasonalSetSetup()
    {
        bool hasAnyDuck = CheckForSeasonalDucks();

        // The seasonal toggle is shown only when at least one common duck of the seasonal set
        // appears in the saved found-duck list.
        seasonalSetToggle.gameObject.SetActive(hasAnyDuck);

        if (hasAnyDuck)
        {
            seasonalSetToggle.Setup(true);
        }
    }

    private bool CheckForSeasonalDucks()
    {
        List<string> ducks = Saves.instance.GetDucks().ducksFound;

        foreach (DuckEntry entry in seasonalSet.GetCommonDucks())
        {
            if (ducks.Contains(entry.duckID))
            {
                return true;
            }
        }

        return false;
    }

    public bool CheckDLC(DLCs currentDLC)
    {
        bool result = false;

        if (activeDLCs.ContainsKey(currentDLC))
        {
            result = activeDLCs[currentDLC];
        }

        return result;
    }

    public void CheckDLC(DLCs currentDLC, Action goNext)
    {
        bool hasDLC = false;

        if (activeDLCs.ContainsKey(currentDLC))
        {
            hasDLC = activeDLCs[currentDLC];
        }

        if (hasDLC)
        {
            goNext?.Invoke();
        }
        else
        {
            OpenShop(currentDLC);
        }
    }

    public void OpenShop(DLCs currentDLC)
    {
        SteamFriends.ActivateGameOverlayToStore(new AppId_t(GetDLC(currentDLC)), EOverlayToStoreFlag.k_EOverlayToStoreFlag_None);
    }

    public uint GetDLC(DLCs dlcToCheck)
    {
        foreach (DLC dlc in supportedDLCs)
        {
            if (dlc.GetDLCEnum() == dlcToCheck)
            {
                return dlc.GetSteamAppID();
            }
        }

        // When no asset matches, this returns 0, which OpenShop passes to the store overlay as the
        // app id.
        return 0;
    }
}
