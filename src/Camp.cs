/*
 * Starts with the lit camp hidden and the unlit one shown, and unlocks the Campfire achievement on
 * watching only while CampGO is active.
 */
using UnityEngine;

public class Camp : MonoBehaviour
{

    public GameObject CampGO;
    public GameObject CampOFF;


    // Start is called before the first frame update
    void Start()
    {
        CampGO.SetActive(false);
        CampOFF.SetActive(true);
    }

    public void OnWatchingCamp()
    {
        if (CampGO.activeSelf && !AchievementsManager.IsDone(AchievementType.Campfire))
        {
            AchievementsManager.UnlockAchievement(AchievementType.Campfire);
        }
    }
}
