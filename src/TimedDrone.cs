/*
 * When the inherited timer ends, the first child object is switched on.
 */
using UnityEngine;

public class TimedDrone : TimedItem
{
    protected override void OnTimerEnd()
    {
        transform.GetChild(0).gameObject.SetActive(true);
    }

    protected void StartDrone() // Called via Animation event
    {
       
    }
}
