/*
 * When a ball-tagged collider enters, this unlocks HockeyGoal once and deactivates the goal object
 * even if the achievement was already unlocked.
 */
using UnityEngine;

public class GoalTrigger : MonoBehaviour
{
    private void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("ball"))
        {
            if (!AchievementsManager.IsDone(AchievementType.HockeyGoal))
            {
                AchievementsManager.UnlockAchievement(AchievementType.HockeyGoal);
            }
            gameObject.SetActive(false);
        }
    }
}
