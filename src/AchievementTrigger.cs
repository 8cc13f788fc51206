/*
 * Unlocks the configured achievement when any collider enters this trigger, then disables its own
 * collider.
 */
using UnityEngine;

public class AchievementTrigger : MonoBehaviour
{
    public AchievementType AchievementToUnlock;
    private void OnTriggerEnter(Collider other)
    {
        // If the achievement is already unlocked, this returns early and leaves the collider
        // enabled.
        if (AchievementsManager.IsDone(AchievementToUnlock))
            return;

        AchievementsManager.UnlockAchievement(AchievementToUnlock);
        gameObject.GetComponent<Collider>().enabled = false;
    }
}
