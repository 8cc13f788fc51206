/*
 * Keeps a list of ducks currently inside this trigger volume and unlocks the ice-pool achievement
 * when one enters. A collider tagged "duck" that enters turns on ForceStayUp on any IForceStayUp
 * in its parents, and its parent DuckManager is added once. On exit, that DuckManager is removed
 * again. The list is created in Start, so the count and list accessors need Start to have run
 * first.
 */
using System.Collections.Generic;
using UnityEngine;

public class IcePool : MonoBehaviour
{
    List<DuckManager> ducksInIcePool;

    public int NumDucksInIcePool => ducksInIcePool.Count;
    public List<DuckManager> DucksInIcePool => ducksInIcePool;
    
    // Start is called before the first frame update
    void Start()
    {
        ducksInIcePool = new List<DuckManager>();
    }

    private void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("duck"))
        {
            // ForceStayUp is set on every entry of a duck collider, even if that duck is already
            // in the list.
            var ifsup = other.GetComponentInParent<IForceStayUp>();
            if (ifsup != null)
                ifsup.ForceStayUp = true;
            
            DuckManager duckManager = other.GetComponentInParent<DuckManager>();
            // A duck with several colliders raises several enters, and the Contains check keeps it
            // to one entry.
            if (duckManager && !ducksInIcePool.Contains(duckManager))
            {
                ducksInIcePool.Add(duckManager);
                // The achievement is only unlocked when it is not already marked done.
                if (!AchievementsManager.IsDone(AchievementType.IcePool))
                    AchievementsManager.UnlockAchievement(AchievementType.IcePool);
            }
        }
    }

    private void OnTriggerExit(Collider other)
    {
        if (other.CompareTag("duck"))
        {
            // Exit removes the duck on the first of its colliders to leave, even if other
            // colliders of the same duck are still inside.
            DuckManager duckManager = other.GetComponentInParent<DuckManager>();
            if (duckManager && ducksInIcePool.Contains(duckManager))
            {
                ducksInIcePool.Remove(duckManager);
            }
        }
    }
}
