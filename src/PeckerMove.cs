/*
 * Plays a timed woodpecker visit. StartRoutine activates the object and runs Spawn, which steps
 * through glide, land, alternating idle and eat, fly-away and hide with fixed waits. Each step
 * sets the animator state and status. Update reads status every frame to move the bird: it lerps
 * toward endPosition while gliding and landing, and toward awayEndPosition while flying away.
 * animationCounter is shared, advanced by Update and reset by Spawn.
 */
using System.Collections;
using UnityEngine;

public class PeckerMove : MonoBehaviour
{
    [SerializeField] Woodpecker woodpecker;
    [SerializeField] float startingGlideDuration;
    [SerializeField] float flyAwayDuration;
    /// <summary>
    /// Landing begins this long before the glide ends, and the position lerp keeps running through
    /// it. With a 2 s glide, landing starts at 1.74 s and the bird reaches the perch at 2 s.
    /// </summary>
    float landingDuration = 0.26f;
    [SerializeField] Transform endPosition;
    [SerializeField] Transform awayEndPosition;

    Vector3 startingPos;
    float animationCounter;

    PeckerStatus status;
    public Animator PeckAnim;
    AudioSource peckAudio;

    // Start is called before the first frame update
    void Start()
    {
        PeckAnim = GetComponent<Animator>();
        peckAudio = GetComponent<AudioSource>();
        // Spawn moves the bird back to this position at the start of every visit.
        startingPos = transform.position;
    }

    public void StartRoutine() {

        gameObject.SetActive(true);
        StartCoroutine(Spawn());
    }
            
    // Update is called once per frame
    void Update()
    {
        switch (status)
        {
            case PeckerStatus.Glide:
                animationCounter += Time.deltaTime;
                transform.position = Vector3.Lerp(startingPos, endPosition.position, animationCounter / startingGlideDuration);
                break;
            case PeckerStatus.Land:
                animationCounter += Time.deltaTime;
                transform.position = Vector3.Lerp(startingPos, endPosition.position, animationCounter / startingGlideDuration);
                // The slerp factor is 0 when landing starts (counter = glide − 0.26) and reaches 1
                // at glide + 1.5, when the landing wait ends. Each frame slerps from the current
                // rotation, so the turn eases in.
                transform.rotation = Quaternion.Slerp(transform.rotation, endPosition.rotation, (animationCounter + landingDuration - startingGlideDuration) / (landingDuration + 1.5f)); 
                break;
            case PeckerStatus.FlyAway:
                animationCounter += Time.deltaTime;
                // The counter was zeroed before idling and does not advance during idle or eat, so
                // this lerp starts exactly at endPosition.
                transform.position = Vector3.Lerp(endPosition.position, awayEndPosition.position, animationCounter / flyAwayDuration);
                break;
            default:
                break;
        }
    }


    IEnumerator Spawn()
    {
        transform.position = startingPos;
        transform.localEulerAngles = Vector3.zero;
        PeckAnim.enabled = true;
        PeckAnim.Play("glide_pos");
        status = PeckerStatus.Glide;
        // The landing clip therefore starts just before the bird reaches the perch.
        yield return new WaitForSeconds(startingGlideDuration - landingDuration);

        PeckAnim.Play("landing");
        peckAudio.Play();
        status = PeckerStatus.Land;
        yield return new WaitForSeconds(landingDuration + 1.5f);

        animationCounter = 0;
        PeckAnim.SetTrigger("StartIdle");
        status = PeckerStatus.Idle;
        yield return new WaitForSeconds(0.5f);

        PeckAnim.SetTrigger("StartEat");
        status = PeckerStatus.Eat;
        yield return new WaitForSeconds(1.0f);

        PeckAnim.SetTrigger("StartIdle");
        status = PeckerStatus.Idle;
        yield return new WaitForSeconds(4.0f);

        PeckAnim.SetTrigger("StartEat");
        status = PeckerStatus.Eat;
        yield return new WaitForSeconds(2.0f);

        PeckAnim.SetTrigger("StartIdle");
        status = PeckerStatus.Idle;
        yield return new WaitForSeconds(2.0f);

        PeckAnim.SetTrigger("StartEat");
        status = PeckerStatus.Eat;
        yield return new WaitForSeconds(3.5f);
        
        // This fires about startingGlideDuration + 14.5 s after StartRoutine: (glide − 0.26) +
        // 1.76 + 0.5 + 1 + 4 + 2 + 2 + 3.5.
        woodpecker.CompletePecker();
        Debug.Log("CALL CompletePecker");

        PeckAnim.SetTrigger("StartIdle");
        status = PeckerStatus.Idle;
        yield return new WaitForSeconds(1.5f);

        PeckAnim.Play("fly_pos");
        status = PeckerStatus.FlyAway;
        yield return new WaitForSeconds(flyAwayDuration );

        gameObject.SetActive(false);
        // Resetting the counter and the Idle status leaves Update inactive, so a later
        // StartRoutine begins from a clean state.
        animationCounter = 0;
        PeckAnim.enabled = false;
        status = PeckerStatus.Idle;
        yield return null;
    }
}
