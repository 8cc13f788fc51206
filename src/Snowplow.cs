/*
 * Drives a Rigidbody snowplough that leaves its base when the turnstile opens, chases ducks in the
 * ice pool, patrols points of interest, backs off after hitting walls, and returns when its
 * operating time ends or the turnstile closes. Motion alternates between two states read by
 * Update: while stopped it turns toward yRotation, and while moving it coasts on a velocity set
 * once by MoveForward or MoveBackward and checks for arrival at the target POI. Coroutines chain
 * these steps, and StopAllCoroutines cancels the current chain whenever a new plan starts.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Snowplow : MonoBehaviour
{
    /// <summary>
    /// Seconds from leaving the base until Update sends the plough back.
    /// </summary>
    [SerializeField] private float operatingTime = 60.0f;
    private float operationEndAtTime;
    [SerializeField] private float zone1DetectionRadius = 30f;
    private bool detectCollision = true;
    private Coroutine wallCollision;
    [SerializeField] private IcePool icePool;
    [SerializeField] private TurnStile turnStile;
    [SerializeField] private Animator shutterAnimator;
    /// <summary>
    /// Indexed by SnowPlowPOI values, so the array order must match the enum.
    /// </summary>
    [SerializeField] private Transform[] POIs;
    [SerializeField] private LayerMask collisionLayerMask;
    [SerializeField] private LayerMask duckLayer;
    [SerializeField] private CountDucksTrigger duckCounter;
    [SerializeField] private DuckManager lumberDuck;
    /// <summary>
    /// Squared in Start, then compared with squared distances.
    /// </summary>
    private float interestZoneRadius = 10f;
    /// <summary>
    /// The lumber duck appears on this exit count, the second opening.
    /// </summary>
    private int timesToSpawnLumber = 2;

    [SerializeField] private AudioClip[] sounds;
    private AudioSource audioSound;

    private Rigidbody rb;
    private float startRotation = 175.35f;
    private float yRotation;
    private bool isMoving;
    /// <summary>
    /// Seconds allowed without a new move or route before the plough counts as stuck and restarts
    /// toward the comeback point.
    /// </summary>
    private float stuckDelta = 13;

    private float startingAngularDrag;
    private float startingDrag;
    private bool comeBackToBase;
    private int timesExited = 0;
    public float ForwardSpeed = 50f;
    public float BackwardSpeed = -40f;
    public float RotationSpeed = .2f;
    private Animator animator;
    public float FindDuckRadius = 60f;
    /// <summary>
    /// Scales both drive speeds: 1 when chasing or returning, 0.5 while patrolling.
    /// </summary>
    private float patrolMultiplier = 1.0f;
    private float patrolMultiplierValue = .5f;

    void Start()
    {
        rb = GetComponent<Rigidbody>();
        startingAngularDrag = rb.angularDrag;
        startingDrag = rb.drag;
        animator = GetComponentInChildren<Animator>();
        this.yRotation = startRotation;
        // The inspector value of InterestZonePosition is replaced here by fixed coordinates.
        this.InterestZonePosition = new Vector3(-266.12f, -11.5f, 69.99f);
        // 10 becomes 100, so a duck 10 units from the zone already scores the maximum of 1 on the
        // interest term in FindRandomDuck.
        interestZoneRadius *= interestZoneRadius;

        turnStile.OnTurnstileOpen += OnTurnstileOpen;
        turnStile.OnTurnstileClose += OnTurnstileClose;
        audioSound = GetComponent<AudioSource>();
    }

    private bool isGoingToPoi = false;
    private Vector3 poiPosition;
    private SnowPlowPOI POItoReach;
    private float checkStuckTime;

    void ResetStuckTime()
    {
        checkStuckTime = Time.time + stuckDelta;
    }

    public void OnTurnstileOpen()
    {
        this.gameObject.SetActive(true);

        timesExited++;
        // The equality test means this fires only once, on the second exit; later openings skip
        // it.
        if (timesExited == timesToSpawnLumber)
        {
            lumberDuck.NoAction = false;
            lumberDuck.gameObject.SetActive(true);
            FindObjectOfType<GeneralManager>().AddDuck(lumberDuck, "DuckWinter2Lumberduck", true, true);
        }

        shutterAnimator.SetBool("openSerranda", true);
        // The deadline is set fresh on each opening.
        operationEndAtTime = Time.time + operatingTime;

        isOn = true;
        PlaySoundLoop(SnowPlowSound.Idle, 0);
        ResetStuckTime();
        patrolMultiplier = 1.0f;
        animator.SetBool("Dx_forward", true);
        animator.SetBool("Sx_forward", true);
        // The plough first heads for the comeback point after 2 seconds, and the shutter closes 9
        // seconds after opening.
        StartCoroutine(GoToPOI(SnowPlowPOI.ComebackPoint, 2.0f));
        StartCoroutine(CloseShutterDelayed());
    }

    private bool isOn;

    private IEnumerator CloseShutterDelayed(float delay = 9.0f)
    {
        yield return new WaitForSeconds(delay);
        shutterAnimator.SetBool("openSerranda", false);
    }

    public void OnTurnstileClose()
    {
        // Ignored unless a run is active, so a close before any opening does nothing.
        if (isOn == false)
            return;
        Debug.Log("Come back home");
        shutterAnimator.SetBool("openSerranda", true);
        ComeBackToBase();
    }

    private SnowPlowPOI GetRandomPOI()
    {
        // The int overload of Random.Range excludes its upper bound, so with four POIs the result
        // is 0 to 3, always a valid index; the comeback point can be drawn too.
        return (SnowPlowPOI)Random.Range(0, POIs.Length);
    }

    private void ComeBackToBase()
    {
        Stop();
        // Cancels any chase, patrol, back-off or pending shutter close, so only the return route
        // runs; setting comeBackToBase afterwards makes GoToPOI refuse every other target.
        StopAllCoroutines();
        comeBackToBase = true;
        patrolMultiplier = 1.0f;
        StartCoroutine(GoToPOI(SnowPlowPOI.ComebackPoint));
    }


    void Update()
    {
        if (isOn == false)
            return;

        // The comeBackToBase check keeps the return from being restarted on every later frame.
        if (Time.time > operationEndAtTime && !comeBackToBase)
        {
            shutterAnimator.SetBool("openSerranda", true);
            ComeBackToBase();
            return;
        }

        // This also trips for a plough that is turning in place if no move or route has reset the
        // timer for 13 seconds.
        if (Time.time > checkStuckTime)
        {
            Debug.Log("Was stuck!");
            ResetStuckTime();
            StopAllCoroutines();
            Stop();
            patrolMultiplier = 1.0f;
            StartCoroutine(GoToPOI(SnowPlowPOI.ComebackPoint));
        }

        if (isMoving == false)
        {
            // When turning in place, the yaw change this frame drives the left and right wheel
            // animations in opposite directions.
            float y1 = this.transform.rotation.eulerAngles.y;
            // Slerp with a factor of deltaTime times RotationSpeed covers a fraction of the
            // remaining angle each frame, so the turn slows as it nears yRotation.
            this.transform.rotation = Quaternion.Slerp(this.transform.rotation,
                Quaternion.AngleAxis(yRotation, Vector3.up), Time.deltaTime * RotationSpeed);
            float delta = (this.transform.rotation.eulerAngles.y - y1);
            animator.SetFloat("Dx_wheel_Speed", delta);
            animator.SetFloat("Sx_wheel_Speed", -delta);
        }
        else
        {
            if (isGoingToPoi)
            {
                // Arrival means being within a squared distance of 3, about 1.7 units. Clearing
                // isGoingToPoi makes sure each arrival is handled only once.
                if ((poiPosition - transform.position).sqrMagnitude <= 3)
                {
                    Debug.Log("On POI");
                    Stop();
                    isGoingToPoi = false;
                    // Reaching the comeback point while returning starts the reverse into the
                    // base; any other arrival picks the next duck to chase.
                    if (comeBackToBase && POItoReach == SnowPlowPOI.ComebackPoint)
                    {
                        StartCoroutine(GoBackwardInBase());
                    }
                    else
                    {
                        StartCoroutine(ComputeRotationAndGo());
                    }
                }
            }
        }
    }


    private IEnumerator GoBackwardInBase()
    {
        // Sets the base heading of 175.35 degrees and waits 5 seconds for Update to turn the
        // stopped plough before it reverses in.
        this.yRotation = startRotation;
        yield return new WaitForSeconds(5f);
        MoveBackward();
    }

    private IEnumerator GoToPOI(SnowPlowPOI poi, float delay = 0.0f)
    {
        // Once returning, requests for any other POI end here, so patrol coroutines still pending
        // cannot steer the plough away.
        if (comeBackToBase && poi != SnowPlowPOI.ComebackPoint)
        {
            yield break;
        }
        else
        {
            yield return new WaitForSeconds(delay);
            ResetStuckTime();
            Stop();
            poiPosition = POIs[(int)poi].position;
            POItoReach = poi;

            // Only the target heading is set here; Update performs the turn while the plough is
            // stopped.
            yRotation = Quaternion.LookRotation(this.poiPosition - transform.position, Vector3.up).eulerAngles.y;
            // Angular drag stays 0 during the 3.5 second turn and is restored before MoveForward,
            // which drives along whatever facing the turn reached.
            rb.angularDrag = 0;
            yield return new WaitForSeconds(3.5f);
            rb.angularDrag = startingAngularDrag;
            isGoingToPoi = true;
            MoveForward();
        }
    }

    private IEnumerator ResetDetectCollision()
    {
        // Duck hits are ignored until 1 second after a chase starts.
        yield return new WaitForSeconds(1.0f);
        detectCollision = true;
    }


    private void OnTriggerEnter(Collider other)
    {
        // The shift binds tighter than &, so this tests the bit for the collider's layer; for
        // example, layer 8 tests the bit value 256.
        if ((collisionLayerMask.value & 1 << other.gameObject.layer) > 0)
        {
            // Non-duck colliders in the mask always start a back-off. Ducks start one only while
            // detectCollision is true, and it then stays false until ResetDetectCollision runs.
            if (detectCollision || !other.CompareTag("duck"))
            {
                detectCollision = false;
                // A new hit ends the back-off already running, so only one steers the plough.
                if (wallCollision != null)
                    StopCoroutine(wallCollision);
                wallCollision = StartCoroutine(OnWallCollision());
            }
        }
        else if (comeBackToBase && other.gameObject.name == "SnowPlowTrigger")
        {
            // The return ends at the object named SnowPlowTrigger: everything stops, the run state
            // is cleared and the object is disabled 6 seconds later.
            Stop();
            StopAllCoroutines();
            isOn = false;
            isGoingToPoi = false;
            comeBackToBase = false;
            shutterAnimator.SetBool("openSerranda", false);
            StartCoroutine(DisableWithDelay());
        }
    }

    private IEnumerator DisableWithDelay()
    {
        yield return new WaitForSeconds(6);
        audioSound.Stop();
        this.gameObject.SetActive(false);
    }

    /// <summary>
    /// Returns the duck in the ice pool with the lowest score, or null when there is none. Each of
    /// the three terms is clamped to 0..1: squared distance over FindDuckRadius squared, squared
    /// speed over 625, and squared distance to the interest zone over interestZoneRadius. Example:
    /// a duck 30 units away (900/3600 = 0.25), moving at 10 (100/625 = 0.16) and 5 from the zone
    /// (25/100 = 0.25) scores 0.66, so ducks that are near, slow and close to the zone win.
    /// </summary>
    private GameObject FindRandomDuck()
    {
        GameObject result = null;
        float bestScore = float.MaxValue;
        float findRadius = FindDuckRadius * FindDuckRadius;
        float maxSpeed = 625f;

        List<DuckManager> ducksInIcePool = icePool.DucksInIcePool;
        for (int i = 0; i < ducksInIcePool.Count; ++i)
        {
            DuckManager dm = ducksInIcePool[i];
            if (dm == null)
                continue;
            float dist = Mathf.Clamp((dm.transform.position - this.transform.position).sqrMagnitude / findRadius, 0f,
                1f);
            // Each duck needs a Rigidbody.
            float speed = Mathf.Clamp(dm.GetComponent<Rigidbody>().velocity.sqrMagnitude / maxSpeed, 0f, 1f);
            float interest =
                Mathf.Clamp((dm.transform.position - InterestZonePosition).sqrMagnitude / interestZoneRadius, 0f, 1f);
            float score = dist + speed + interest;
            if (score < bestScore)
            {
                bestScore = score;
                result = dm.gameObject;
            }
        }

        return result;
    }

    private bool DucksInZone1()
    {
        // True when any duck within zone1DetectionRadius of the Zone1 POI has not been counted out
        // by duckCounter; colliders without a DuckManager are skipped.
        Collider[] cols = Physics.OverlapSphere(POIs[(int)SnowPlowPOI.Zone1Point].position, zone1DetectionRadius,
            duckLayer);
        foreach (var col in cols)
        {
            DuckManager dm = col.GetComponent<DuckManager>();
            if (dm == null)
                continue;
            if (duckCounter.DuckIsOut(dm))
                continue;
            return true;
        }

        return false;
    }

    private void Stop()
    {
        // Clearing velocity and isMoving hands control to the turning branch in Update.
        rb.velocity = Vector3.zero;
        isMoving = false;
        animator.SetFloat("Dx_wheel_Speed", 0);
        animator.SetFloat("Sx_wheel_Speed", 0);
        animator.SetBool("IsMoving", false);
        audioSound.Stop();
        PlaySound(SnowPlowSound.Stop);
        // The idle clip starts 0.14 seconds after the stop sound.
        PlaySoundLoop(SnowPlowSound.Idle, 0.14f);
    }


    private IEnumerator ComputeRotationAndGo()
    {
        GameObject duckFound = FindRandomDuck();
        // Angular drag stays 0 for the 1.8 second turn toward the chosen duck. With no duck in the
        // pool, the plough patrols a random POI instead.
        rb.angularDrag = 0;
        if (duckFound != null)
        {
            patrolMultiplier = 1.0f;
            this.yRotation = Quaternion
                .LookRotation(duckFound.transform.position - this.transform.position, Vector3.up)
                .eulerAngles.y;
        }
        else
        {
            Stop();
            GoToRandomPOI();
            yield break;
        }

        yield return new WaitForSeconds(1.8f);
        rb.angularDrag = startingAngularDrag;
        // Duck collisions are re-enabled 1 second after driving off.
        MoveForward();
        StartCoroutine(ResetDetectCollision());
    }

    void GoToRandomPOI()
    {
        // Patrol runs at half speed, so a ForwardSpeed of 50 gives 25.
        this.patrolMultiplier = patrolMultiplierValue;
        StartCoroutine(GoToPOI(GetRandomPOI()));
    }

    private IEnumerator OnWallCollision()
    {
        // A plough that is already returning just restarts its return route when it hits
        // something.
        ResetStuckTime();
        if (this.comeBackToBase)
        {
            ComeBackToBase();
            yield break;
        }

        // Heavy drag damps leftover motion, and keeping the current yaw means Update does not turn
        // the plough during the pause; MoveBackward restores normal drag.
        rb.drag = 500f;
        this.yRotation = this.transform.localEulerAngles.y;
        Stop();
        yield return new WaitForSeconds(1.5f);
        // Reverses for 3 seconds, then pauses for 0.5 seconds before choosing what to do next.
        MoveBackward();
        yield return new WaitForSeconds(3f);
        Stop();
        yield return new WaitForSeconds(.5f);

        // 196 is 14 squared. With ducks left in zone 1, or within 14 units of the comeback point,
        // the plough chases the best duck directly. Otherwise it heads for the comeback point at
        // full speed if the pool holds a duck, or patrols if the pool is empty.
        if (DucksInZone1() || (POIs[(int)SnowPlowPOI.ComebackPoint].position - transform.position).sqrMagnitude < 196f)

        {
            StartCoroutine(ComputeRotationAndGo());
        }
        else
        {
            GameObject duckFound = FindRandomDuck();
            if (duckFound)
            {
                patrolMultiplier = 1.0f;
                StartCoroutine(GoToPOI(SnowPlowPOI.ComebackPoint));
            }
            else
            {
                GoToRandomPOI();
            }
        }
    }

    private void MoveForward()
    {
        ResetStuckTime();
        rb.drag = startingDrag;
        // Velocity is set once, along the current facing and scaled by patrolMultiplier: 50 when
        // chasing and 25 when patrolling.
        rb.velocity = transform.forward * ForwardSpeed * patrolMultiplier;
        isMoving = true;
        animator.SetBool("IsMoving", true);
        animator.SetFloat("Dx_wheel_Speed", 1);
        animator.SetFloat("Sx_wheel_Speed", 1);
        audioSound.Stop();
        PlaySound(SnowPlowSound.Start);
        PlaySoundLoop(SnowPlowSound.Movement, .5f);
    }

    private void MoveBackward()

    {
        ResetStuckTime();
        rb.drag = startingDrag;
        // BackwardSpeed is negative, so this drives along -forward at -40, or -20 while
        // patrolling.
        rb.velocity = transform.forward * BackwardSpeed * patrolMultiplier;
        isMoving = true;
        animator.SetBool("IsMoving", true);
        animator.SetFloat("Dx_wheel_Speed", -1);
        animator.SetFloat("Sx_wheel_Speed", -1);
        audioSound.Stop();
        PlaySound(SnowPlowSound.Start);
        PlaySoundLoop(SnowPlowSound.Movement, .5f);
    }

    private void PlaySound(SnowPlowSound sound)
    {
        // sounds is indexed by SnowPlowSound values.
        audioSound.PlayOneShot(sounds[(int)sound]);
    }

    private void PlaySoundLoop(SnowPlowSound sound, float delay = 0.0f)
    {
        // Replaces the main clip, which audioSound.Stop halts, and starts it after delay seconds;
        // one-shots play alongside it.
        audioSound.clip = sounds[(int)sound];
        audioSound.PlayDelayed(delay);
    }

    public Vector3 InterestZonePosition;
}
