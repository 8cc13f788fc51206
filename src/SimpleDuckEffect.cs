using UnityEngine;

/// <summary>
/// A duck that emmits a small spark.
/// + a duck that generates ducklings
/// </summary>
public class SimpleDuckEffect : MonoBehaviour
{
    /// <summary>
    /// Safe zones where the ducklings can spawn
    /// </summary>
    [SerializeField] private Transform[] safeZones;

    public ParticleSystem Vfx;
    public Vector2 RandTimesEvent;
    public float TimeEvent;
    public float EventTimer;
    public bool ActivateObj;
    public bool Spawned;
    public float TimeDucklings;
    public bool Stopped;
    
    public GameObject[] ObjsToActivate;

    void Start()
    {
        TimeEvent = Random.Range(RandTimesEvent.x, RandTimesEvent.y);
    }   

    /// <summary>
    /// If the position of the duck is in one of the safe zones, return true
    /// This all happens on the xz plane
    /// @returns a boolean value.
    /// </summary>
    private bool IsInSafeZone()
    {
        // With no zones assigned, ducklings never spawn.
        if(safeZones == null)
        {
            return false;
        }
        for (int i = 0; i < safeZones.Length; i++)
        {
            // The zone radius is half the zone's local x scale. For example, a scale of 8 gives a
            // radius of 4, compared squared as 16.
            if ((safeZones[i].position - transform.position).sqrMagnitude < Mathf.Pow(safeZones[i].localScale.x * 0.5f, 2))
                return true;
        }
        return false;
    }

    /// <summary>
    /// The duckling spawn, the other event is the Vfx
    /// </summary>
    void Update()
    {
        // Stopped freezes the timer, so the duckling release runs only once.
        if(!Stopped)
            EventTimer += Time.deltaTime;

        if (EventTimer >= TimeEvent && !Spawned)
        {
            // Without ActivateObj, the duck only plays its Vfx again and again at random
            // intervals.
            if (!ActivateObj)
            {
                Vfx.Play();
                TimeEvent = Random.Range(RandTimesEvent.x, RandTimesEvent.y);
                EventTimer = 0f;
            }
            else
            {
                if (IsInSafeZone())
                {

                    foreach (GameObject gObj in ObjsToActivate)
                    {
                        gObj.SetActive(true);
                    }
                    if (!AchievementsManager.IsDone(AchievementType.Ducklings))
                    {
                        AchievementsManager.UnlockAchievement(AchievementType.Ducklings);
                    }
                    Spawned = true;
                    EventTimer = 0f;
                    // The ducklings are released TimeDucklings seconds after they appear.
                    TimeEvent = TimeDucklings;
                }
                else
                {

                    // Outside a safe zone, the spawn is retried 20 s later instead of on the next
                    // frame.
                    EventTimer -= 20f;
                }
            }
        }
        else
        {
            if(EventTimer >= TimeEvent && Spawned) {
                foreach (GameObject gObj in ObjsToActivate)
                {
                    // Removing the joint and the parent lets each duckling float on its own.
                    Destroy(gObj.GetComponent<SpringJoint>());
                    gObj.transform.SetParent(null);
                }
                EventTimer = 0f;
                Stopped = true;
        }
        }
    }
}
