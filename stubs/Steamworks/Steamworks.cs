// Stand-in for Steamworks.NET, a store and sign-in service: no Steam client runs here; achievements are kept in a
// file under persistentDataPath, DLCs answer not installed, store overlay requests are recorded.
using System;
using System.Collections.Generic;
using System.IO;
using Steamworks;
using UnityEngine;

public class SteamManager : MonoBehaviour
{
    public static bool Initialized => false;
}

namespace Steamworks
{
    public struct AppId_t
    {
        public uint m_AppId;
        public AppId_t(uint value) { m_AppId = value; }
    }

    public struct CSteamID
    {
        public ulong m_SteamID;
        public CSteamID(ulong id) { m_SteamID = id; }
        public override string ToString() => m_SteamID.ToString();
    }

    public enum EOverlayToStoreFlag { k_EOverlayToStoreFlag_None = 0 }

    public static class SteamUserStats
    {
        static HashSet<string> achieved;
        static SteamUserStats() { EngineHost.Resetting += () => achieved = null; }

        static string FilePath => Path.Combine(Application.persistentDataPath, "steam_achievements.txt");
        static HashSet<string> Achieved => achieved ??= File.Exists(FilePath) ? new HashSet<string>(File.ReadAllLines(FilePath)) : new HashSet<string>();

        public static bool SetAchievement(string name) { Achieved.Add(name); return true; }

        public static bool GetAchievement(string name, out bool pbAchieved)
        {
            pbAchieved = Achieved.Contains(name);
            return true;
        }

        public static bool StoreStats()
        {
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllLines(FilePath, Achieved);
            return true;
        }

        public static bool ResetAllStats(bool bAchievementsToo)
        {
            if (bAchievementsToo) { Achieved.Clear(); StoreStats(); }
            return true;
        }
    }

    public static class SteamApps
    {
        static readonly HashSet<uint> installed = new HashSet<uint>();
        static SteamApps() { EngineHost.Resetting += installed.Clear; }

        public static bool BIsDlcInstalled(AppId_t appID) => installed.Contains(appID.m_AppId);
        public static void MarkDlcInstalled(AppId_t appID) => installed.Add(appID.m_AppId); // host-side: for a test's own use only
    }

    public static class SteamFriends
    {
        static readonly List<AppId_t> storePages = new List<AppId_t>();
        static SteamFriends() { EngineHost.Resetting += storePages.Clear; }

        public static string GetPersonaName() => Environment.UserName;
        public static void ActivateGameOverlayToStore(AppId_t nAppID, EOverlayToStoreFlag eFlag) => storePages.Add(nAppID);
        public static IReadOnlyList<AppId_t> StorePagesRequested => storePages; // host-side: store pages asked for, oldest first
    }

    public static class SteamUser
    {
        // An individual account id derived from the persona name (FNV-1a), in Steam's 64-bit id form.
        public static CSteamID GetSteamID()
        {
            uint h = 2166136261;
            foreach (char c in SteamFriends.GetPersonaName()) h = (h ^ c) * 16777619;
            return new CSteamID(76561197960265728UL + h);
        }
    }
}
