using UnityEngine;

/// <summary>
/// Steals a friendly character and flies away.
/// </summary>
public class UfoDuck : MonoBehaviour
{
    public float TimeEvent;
    public float EventTimer;
    public bool EventStarted;
    public float ForceToApply;
    public Material FadeMat;

    EnvEventsManager GestEvents;
    private Animator anim;
    private DuckManager duckManager;

    void Start()
    {
        // A scene object named exactly "GeneralManager" with an EnvEventsManager must exist.
        GestEvents = GameObject.Find("GeneralManager").GetComponent<EnvEventsManager>();
        anim = GetComponent<Animator>();
        duckManager = GetComponent<DuckManager>();
    }

    /// <summary>
    /// It sets the duck's velocity to zero, sets a constant force to push it up, changes the material, and triggers the animation.
    /// </summary>
    public void StartRob()
    {
        // Zeroing the velocity first makes the lift go straight up.
        GetComponent<Rigidbody>().velocity = Vector3.zero;
        GetComponent<ConstantForce>().relativeForce = new Vector3(0, ForceToApply, 0);
        GetComponentInChildren<MeshRenderer>().material = FadeMat;
        anim.SetTrigger("Activate");
    }


    void Update()
    {
        // Once the abduction has started, the timer stops.
        if (!EventStarted)
            EventTimer += Time.deltaTime;
        if (EventTimer >= TimeEvent)
        {
            // The abduction can only begin at night and outside no-action state. Otherwise the
            // full TimeEvent wait starts over.
            if (Enviro.EnviroManager.instance.isNight && !duckManager.IsNoAction)
            {
                if (!EventStarted)
                {
                    EventStarted = true;
                    GestEvents.StartUfo(gameObject);
                }
            }
            else
            {
                EventTimer = 0f;
            }
        }
    }
}
