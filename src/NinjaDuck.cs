/*
 * Update runs a four-state cycle, each stage lasting a random time from its range. The duck
 * floats, vanishes in smoke leaving a log behind, then sits frozen on one child of the spots
 * object. It then vanishes again and reappears at its original position. While away it cannot be
 * selected or act. Clicking it on a spot marks that spot; unmarked spots are preferred for later
 * visits, and marking all of them unlocks the achievement.
 */
using System.Collections;
using UnityEngine;

public class NinjaDuck : MonoBehaviour
{
    Vector3 oldPosition;
    bool isHidden = false;
    [SerializeField]
    Transform ninjaSpotsParent;
    [SerializeField]
    private Vector2 randomStartHideTime;
    [SerializeField]
    private Vector2 randomHiddenTime;
    [SerializeField]
    private Vector2 randomOnSpotTime;
    [SerializeField]
    private Vector2 randomWaitingToFloatTime;
    /// <summary>
    /// Advanced with status++, so the enum's declaration order must follow the cycle.
    /// </summary>
    NinjaStatus status = NinjaStatus.Floating;
    float nextChangeTime;
    Rigidbody rb;
    DuckManager dm;
    /// <summary>
    /// Per-spot flags, indexed like the spots object's children; created on the first hidden stage.
    /// </summary>
    bool[] spottedSpots;
    int spottedSpotsCount = 0;

    /// <summary>
    /// -1 while not on a spot, which makes OnDuckClicked ignore clicks.
    /// </summary>
    int currentSpotIndex = -1;
    [SerializeField]
    MeshRenderer meshRend;
    [SerializeField]
    ParticleSystem vfxSmoke;
    [SerializeField]
    MeshRenderer logToSpawn;
    [SerializeField]
    AudioSource ninjaSource;
    [SerializeField]
    AudioClip appearSound;
    [SerializeField]
    AudioClip disappearSound;

    /// <summary>
    /// Saved so the drag of 500 used on a spot can be restored.
    /// </summary>
    float standardAngularDrag;

    System.Collections.Generic.List<int> spotsToSpot;
    void Start()
    {
        nextChangeTime = Time.time + Random.Range(randomStartHideTime.x, randomStartHideTime.y);
        rb = GetComponent<Rigidbody>();
        dm = GetComponent<DuckManager>();
        dm.OnDuckClickedEvent += OnDuckClicked;
        standardAngularDrag = rb.angularDrag;
    }

    void OnDuckClicked()
    {
        // Counts only the first click on a given spot.
        if (status == NinjaStatus.OnSpot && currentSpotIndex >= 0 && !spottedSpots[currentSpotIndex])
        {
            Debug.Log($"Spotted {currentSpotIndex}");
            spottedSpots[currentSpotIndex] = true;
            spottedSpotsCount++;
            spotsToSpot.Remove(currentSpotIndex);
            // Counts distinct spots, so with five spots the fifth different one clicked unlocks
            // the achievement.
            if (spottedSpotsCount == spottedSpots.Length && !AchievementsManager.IsDone(AchievementType.NinjaSpotted))
            {
                AchievementsManager.UnlockAchievement(AchievementType.NinjaSpotted);
                Debug.Log("All Spotted!");
            }

        }
    }

    /// <summary>
    /// After 15 s it plays the particle system on the log's first child, hides the log's renderer
    /// 0.3 s later, and deactivates the log 1.5 s after that.
    /// </summary>
    protected IEnumerator HideLog()
    {
        yield return new WaitForSeconds(15f);
        logToSpawn.transform.GetChild(0).gameObject.GetComponent<ParticleSystem>().Play();
        yield return new WaitForSeconds(0.3f);
        logToSpawn.enabled = false;
        yield return new WaitForSeconds(1.5f);
        logToSpawn.gameObject.SetActive(false);
    }
    /// <summary>
    /// Once every spot is marked, any child can be picked; with one left, that one is used;
    /// otherwise a random remaining index is chosen.
    /// </summary>
    protected int GetRandomSpotIndex()
    {
        if (spotsToSpot.Count == 0)
        {
            return Random.Range(0, ninjaSpotsParent.childCount);
        }
        else if (spotsToSpot.Count == 1)
        {
            return spotsToSpot[0];
        }
        else
        {
            return spotsToSpot[Random.Range(0, spotsToSpot.Count)];
        }

    }

    // Update is called once per frame
    void Update()
    {
        if (Time.time > nextChangeTime)
        {

            switch (status)
            {
                case NinjaStatus.Floating:
                    // Can't act right now: stays floating and tries again after a new random
                    // delay.
                    if (dm.IsNoAction)
                    {
                        nextChangeTime = Time.time + Random.Range(randomStartHideTime.x, randomStartHideTime.y);
                        return;
                    }

                    // Switches selection away if this duck is currently selected.
                    if (dm.GeneralManager.GetCurrentDuck() == this.gameObject)
                    {
                        dm.GeneralManager.ChangeDuck(-1);
                    }
                    dm.NoAction = true;
                    vfxSmoke.Play();
                    ninjaSource.PlayOneShot(disappearSound);
                    oldPosition = transform.position;
                    meshRend.enabled = false;                    
                    dm.CantBeSelected = true;
                    nextChangeTime = Time.time + Random.Range(randomHiddenTime.x, randomHiddenTime.y);
                    logToSpawn.transform.position = oldPosition;
                    logToSpawn.transform.rotation = Quaternion.identity;
                    // Detached so the log stays at the vanish point while the duck moves.
                    logToSpawn.transform.parent = null;
                    logToSpawn.enabled = true;
                    logToSpawn.gameObject.SetActive(true);
                    StartCoroutine(HideLog());
                    status++;
                    break;

                case NinjaStatus.Hidden:
                    // The spots object is found by name on the first hide, and the flags and
                    // remaining list are built from its child count.
                    if (ninjaSpotsParent == null)
                    {
                        ninjaSpotsParent = GameObject.Find("NinjaSpots").transform;
                        spottedSpots = new bool[ninjaSpotsParent.childCount];
                        spotsToSpot = new System.Collections.Generic.List<int>(spottedSpots.Length);
                        for (int i = 0; i < spottedSpots.Length; i++)
                        {
                            spotsToSpot.Add(i);
                        }
                    }
                    if (ninjaSpotsParent != null)
                    {

                        currentSpotIndex = GetRandomSpotIndex();
                        Transform spot = ninjaSpotsParent.GetChild(currentSpotIndex);

                        transform.position = spot.position;
                        transform.rotation = spot.rotation;
                        // Frozen on the spot: buoyancy off, velocity zeroed, kinematic, with very
                        // high angular drag.
                        dm.SetBuoyanciesStatus(false);
                        rb.velocity = Vector3.zero;
                        rb.angularDrag = 500f;
                        rb.isKinematic = true;
                        meshRend.enabled = true;

                        nextChangeTime = Time.time + Random.Range(randomOnSpotTime.x, randomOnSpotTime.y);
                        status++;
                    }                    
                    break;

                // The duck stays at the spot but becomes invisible until it returns.
                case NinjaStatus.OnSpot:
                    vfxSmoke.Play();
                    ninjaSource.PlayOneShot(disappearSound);
                    meshRend.enabled = false;
                    nextChangeTime = Time.time + Random.Range(randomWaitingToFloatTime.x, randomWaitingToFloatTime.y);
                    status++;
                    break;

                // Returns to the stored position and restores physics, buoyancy, visibility,
                // selection and actions.
                case NinjaStatus.WatingToFloat:
                    currentSpotIndex = -1;
                    transform.position = oldPosition;
                    rb.angularDrag = standardAngularDrag;
                    rb.isKinematic = false;
                    dm.SetBuoyanciesStatus(true);
                    vfxSmoke.Play();
                    ninjaSource.PlayOneShot(appearSound);
                    meshRend.enabled = true;
                    dm.CantBeSelected = false;
                    dm.NoAction = false;                    
                    status = NinjaStatus.Floating;
                    nextChangeTime = Time.time + Random.Range(randomStartHideTime.x, randomStartHideTime.y);
                    break;
            }
        }
    }
}
