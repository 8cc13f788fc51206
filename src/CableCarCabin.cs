using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Cable Car part, detects ducks when entering
/// </summary>
public class CableCarCabin : MonoBehaviour
{
    /// <summary>
    /// Max waiting time before closing turnstile and going to private pool
    /// </summary>
    [SerializeField]
    private float maxWaitingTime = 120f;
    /// <summary>
    /// Max number of ducks that can enter the gondola
    /// </summary>
    private int maxDucksInCabin = 3;

    /// <summary>
    /// A timestamp rather than a countdown, so it can be compared directly with Time.time.
    /// </summary>
    private float waitingEndAtTime;

    [SerializeField]
    private TurnStile turnStile;
    [SerializeField]
    private Cablecar cablecar;
    [SerializeField]
    private BoxCollider cabinTrigger;

    [SerializeField]
    private CountDucksTrigger ducksCounter;

    /// <summary>
    /// The ducks are parented to the cabin while on board so they ride along with it.
    /// </summary>
    private List<DuckManager> ducksInCabin;
    private DuckManager rescuedDuck;
    private bool rescued;

    /// <summary>
    /// If the turnstile is open shows if the cabin trigger is checking for every duck entering
    /// </summary>
    public bool IsWaiting { get; private set; }
    /// <summary>
    /// Check if a duck has already been rescued
    /// </summary>
    public bool CanRescue => !rescued && rescuedDuck == null;

    void Awake()
    {
        ducksInCabin = new List<DuckManager>();
    }

    //STAY ON GONDOLA UNTIL MAX TIMER UNITL THE GONDOLA STARTS MOVING
    void Update()
    {
        // When time runs out, the cabin leaves even if it is not full.
        if (IsWaiting && Time.time > waitingEndAtTime)
        {
            turnStile.Close();
            GoToIndoorPool();
        }
    }

    /// <summary>
    /// Stops waiting, sends the gondola to the private pool and counts the achievement if ducks are on board
    /// </summary>
    private void GoToIndoorPool()
    {
        // IsWaiting is cleared first, so neither the timer nor a third duck can send the cabin
        // twice.
        IsWaiting = false;
        cablecar.GoToIndoorPool();
        // The achievement needs at least one duck aboard. An empty departure does not count.
        if (ducksInCabin.Count > 0 && !AchievementsManager.IsDone(AchievementType.Funicular))
        {
            AchievementsManager.UnlockAchievement(AchievementType.Funicular);
        }
    }
    /// <summary>
    /// Resets the gondola trigger to count the new ducks when the platform arrives, remove force added before start moving
    /// </summary>
    public void OnPrivatePoolArrive()
    {
        // The trigger is turned off first, so ducks stepping off are not counted again.
        cabinTrigger.enabled = false;

        for (int i = 0; i < ducksInCabin.Count; i++)
        {
            ducksInCabin[i].transform.parent = null;
            ducksInCabin[i].NoAction = false;
            // Each duck is kept upright for 4 s after it is released, then that hold is removed.
            StartCoroutine(ducksInCabin[i].RemoveForceStayUpWithDelay(4f));
        }
        ducksInCabin.Clear();

        // The gate goes back to closing after three ducks.
        ducksCounter.NumDucksToCloseGate = 3;
    }

    /// <summary>
    /// Activate trigger to start checking for ducks inside the gondola
    /// </summary>
    public void OnOpen()
    {
        cabinTrigger.enabled = true;
        
        waitingEndAtTime = Time.time + maxWaitingTime;
        IsWaiting = true;
    }

    /// <summary>
    /// Keep saved the duck to spawn when the ducks leaves the gondola
    /// </summary>
    /// <param name="duck"></param>
    public void SetRescuedDuck(DuckManager duck)
    {
        // Only one duck can ever be rescued per cabin.
        if (!CanRescue) { return; }

        rescuedDuck = duck;
        rescuedDuck.gameObject.SetActive(false);
        rescuedDuck.GetComponent<Rigidbody>().velocity = Vector3.zero;
        rescuedDuck.ForceStayUp = true;
        rescuedDuck.NoAction = true;
        // Child 0 must be the wait point. A parented duck is added last, so indices 0 and 1 stay
        // the same.
        Transform waitPoint = transform.GetChild(0);
        rescuedDuck.transform.position = waitPoint.position;
        rescuedDuck.transform.rotation = waitPoint.rotation;
        rescuedDuck.transform.parent = transform;
    }

    /// <summary>
    /// Spawn saved duck on the gondola
    /// </summary>
    public void OnGoToIcePool()
    {
        if (rescuedDuck && !rescued)
        {
            SpawnRescuedDuck();
        }
    }

    /// <summary>
    /// Change count numbers, reactivate the rescued duck and the old duck
    /// </summary>
    private void SpawnRescuedDuck()
    {
        // The rescue runs at most once, and rescuedDuck is cleared once it has been spawned.
        if (rescued || rescuedDuck == null) { return; }

        GeneralManager generalManager = FindObjectOfType<GeneralManager>();

        rescuedDuck.gameObject.SetActive(true);
        generalManager.AddDuck(rescuedDuck, rescuedDuck.duckID, false);
        
        //RESPAWN SPAWN OLD DUCK
        DuckManager oldDuck = transform.GetChild(1).gameObject.GetComponent<DuckManager>();
        oldDuck.gameObject.SetActive(true);
        generalManager.AddDuck(oldDuck, "DuckWinter3Dog", true);

        // After a rescue, a single duck is enough to close the gate.
        ducksCounter.NumDucksToCloseGate = 1;

        rescued = true;
        rescuedDuck = null;
    }
    /// <summary>
    /// Counts up to three ducks inside the gondola
    /// </summary>
    /// <param name="other"></param>
    private void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("duck"))
        {
            // A duck can have several tagged colliders, so this looks up its root DuckManager and
            // skips ducks already counted.
            DuckManager dm = other.GetComponentInParent<DuckManager>();
            //FIX DOUBLE ANATRE IN GONDOLA, PROBABILMENTE PER OLD DUCKS
            if (dm && !ducksInCabin.Contains(dm))
            {
                ducksInCabin.Add(dm);
                dm.transform.parent = transform;
                // Departure on a full cabin happens only while waiting. Ducks arriving at other
                // times are still parented and counted.
                if (ducksInCabin.Count >= maxDucksInCabin && IsWaiting)
                {
                    GoToIndoorPool();
                }
            }
        }
    }
}
