/*
 * At random intervals drawn from RandTimesEvent, it plays a flame effect and pushes the duck
 * backward along its local z axis through its ConstantForce. RemoveForce clears the force and
 * flame after EffectLasting seconds, and timing pauses while the DuckManager reports no action.
 */
using System.Collections;
using UnityEngine;

public class DragonDuck : MonoBehaviour
{
    [SerializeField]
    GameObject flame;
    public float EffectLasting;
    public float ForceToApply;
    public Vector2 RandTimesEvent;
    public float TimeEvent;
    public float EventTimer;
    public ParticleSystem Vfx;
    public bool Firing;
    DuckManager duckManager;

    void Start()
    {
        duckManager = GetComponent<DuckManager>();
        // First interval, between RandTimesEvent.x and .y seconds.
        TimeEvent = Random.Range(RandTimesEvent.x, RandTimesEvent.y);
    }

    public IEnumerator RemoveForce()
    {
        yield return new WaitForSeconds(EffectLasting);

        GetComponent<ConstantForce>().relativeForce = new Vector3(0,0,0);
        flame.SetActive(false);
        Firing = false;
    }

    void Update()
    {
        // The timer does not advance here, so the countdown resumes where it stopped.
        if (duckManager.IsNoAction)
        {
            return;
        }

        EventTimer += Time.deltaTime;

        if (EventTimer >= TimeEvent)
        {
            Vfx.Play();
            flame.SetActive(true);
            // Negative z pushes the duck backward relative to its facing.
            GetComponent<ConstantForce>().relativeForce = new Vector3(0, 0, -ForceToApply);
            StartCoroutine(RemoveForce());
            Firing = true;
            // A new random interval is drawn after each firing.
            TimeEvent = Random.Range(RandTimesEvent.x, RandTimesEvent.y);
            EventTimer = 0;
        }
    }
}
