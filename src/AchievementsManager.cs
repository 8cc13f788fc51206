/*
 * Caches Steam achievement flags in a bool array indexed by AchievementType and sends new unlocks
 * to Steam. Init must run before any other call, because it allocates the array, builds the
 * duck-count counters and fills the cache from Steam. Each collected duck bumps three
 * NumericAchievement counters. A counter that reaches its threshold unlocks through the same
 * cached path, so a repeat unlock never reaches Steam twice.
 */
using Steamworks;
using UnityEngine;

/// <summary>
/// Keep track of achievements unlocked on different gameplay situations
/// </summary>

public class NumericAchievement
{
    private int unlockValue;
    private AchievementType achievementToUnlock;

    public int Value;

    public NumericAchievement(int startValue, int unlockValue, AchievementType achievementToUnlock)
    {
        Value = startValue;
        this.unlockValue = unlockValue;
        this.achievementToUnlock = achievementToUnlock;
    }

    public void Increment(int amount = 1)
    {
        Value += amount;

        // The check uses >=, so overshooting still unlocks. For example, Collected_3 starts at 1
        // and reaches 3 after two increments.
        if (Value >= unlockValue && !AchievementsManager.IsDone(achievementToUnlock))
        {
            AchievementsManager.UnlockAchievement(achievementToUnlock);
        }

    }
}

public static class AchievementsManager
{
    private static bool[] achievements;

    //Total amount of collectables on the game
    public static int NumDucks;

    //Numeric achievements
    public static NumericAchievement Collected_3;
    public static NumericAchievement Collected_20;
    public static NumericAchievement Collected_All;

    public static void Init()
    {
        achievements = new bool[28];
        
        //Init numeric achievements
        Collected_3 = new NumericAchievement(1, 3, AchievementType.Collected_3);
        Collected_20 = new NumericAchievement(1, 20, AchievementType.Collected_20);
        // NumDucks is read only here, so it must be set before Init. If it is 0, the first
        // increment unlocks Collected_All.
        Collected_All = new NumericAchievement(0, NumDucks, AchievementType.Collected_All);

        LoadFromStore();
    }

    public static void OnDuckCollected()
    {
        Collected_3.Increment();
        Collected_20.Increment();
        Collected_All.Increment();
    }

    public static void UnlockAchievement(AchievementType achievement)
    {
        if (achievements[(int)achievement])
            return;

        achievements[(int)achievement] = true;
        Debug.Log("Achievement: " + achievement.ToString());

        // The Steam API name is built from the enum's integer, so value 5 gives
        // NEW_ACHIEVEMENT_1_5. LoadFromStore uses the same pattern.
        SteamUserStats.SetAchievement(string.Format("NEW_ACHIEVEMENT_1_{0}", (int)achievement));
        SteamUserStats.StoreStats();
    }

    public static bool IsDone(AchievementType achievement)
    {
        return achievements[(int)achievement];
    }

    public static void LoadFromStore()
    {

        for (int i = 0; i < achievements.Length; i++)
        {
            SteamUserStats.GetAchievement(string.Format("NEW_ACHIEVEMENT_1_{0}", i), out bool completed);
            achievements[i] = completed;
        }
    }

    public static void ClearAll()
    {
        SteamUserStats.ResetAllStats(true);

        for (int i = 0; i < achievements.Length; i++)
        {
            achievements[i] = false;
        }
    }
}
