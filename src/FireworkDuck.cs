/*
 * Once TurnOn is called, it counts up to TimeEvent. At night, if the duck may act, it launches the
 * rocket and each frame turns it toward the EnvEventsManager's firework point and pushes it
 * forward. Within 50 units it spawns the firework and unlocks the achievement. A second later
 * TurnOff adds an explosion, and two seconds after that the duck is removed through
 * GeneralManager. Otherwise the timer resets and the wait repeats.
 */
using System.Collections;
using UnityEngine;


public class FireworkDuck : MonoBehaviour
{
    public GameObject FireWPrefab;
    public GameObject FuseFx;
    public GameObject RocketTrailFx;
    public GameObject ExplosionPrefab;
    public AudioClip FireworkStart;
    public float RocketForce;
    public bool IsExploding;
    public bool TurnedOn;
    /// <summary>
    /// Seconds counted since TurnOn, and the count at which a launch is attempted.
    /// </summary>
    public float Timer,TimeEvent;
    Transform targetPoint;
    EnvEventsManager eventGest;
    Rigidbody rb;
    AudioSource aux;
    DuckManager duckManager;
    void Start()
    {
        // Requires an object named GeneralManager carrying both EnvEventsManager and
        // GeneralManager.
        eventGest = GameObject.Find("GeneralManager").GetComponent<EnvEventsManager>();
        rb = GetComponent<Rigidbody>();
        aux = GetComponent<AudioSource>();
        targetPoint = eventGest.FireworkPoint;
        duckManager = GetComponent<DuckManager>();
    }

    private void TurnOff()
    {
        Instantiate(ExplosionPrefab).transform.position = transform.position;
        RocketTrailFx.SetActive(false);
        aux.Stop();
        StartCoroutine(EndDuck());
    }

    public IEnumerator EndDuck()
    {


        yield return new WaitForSeconds(2);
        if (duckManager)
        {
            duckManager.UnubscribeFromNameChange();
        }
        eventGest.GetComponent<GeneralManager>().RemoveDuck(gameObject, true);
    }

    public IEnumerator DisableBuoy()
    {
        yield return new WaitForSeconds(1);
        GetComponent<DuckManager>().SetBuoyanciesStatus(false);
    }
    public void TurnOn()
    {
        TurnedOn = true;
    }

    void Update()
    {
        if (TurnedOn)
        {
            Timer += Time.deltaTime;
            if (Timer >= TimeEvent)
            {
                if (Enviro.EnviroManager.instance.isNight && !duckManager.IsNoAction)
                {
                    IsExploding = true;
                    RocketTrailFx.SetActive(true);
                    aux.clip = FireworkStart;
                    aux.Play();
                    StartCoroutine(DisableBuoy());
                    // Clearing TurnedOn makes the launch happen once.
                    TurnedOn = false;

                }
                else
                {
                    // Not night or no action allowed: the full wait starts over.
                    Timer = 0;
                }
            }
        }

        if (IsExploding)
        {
            transform.LookAt(targetPoint);
            // Scaled by deltaTime so the push per frame follows frame time.
            rb.AddRelativeForce(Vector3.forward * RocketForce * Time.deltaTime);

            if ((transform.position - targetPoint.position).magnitude <= 50)
            {
                Instantiate(FireWPrefab).transform.position = targetPoint.position;

                Invoke("TurnOff", 1);
                // Cleared so the firework and TurnOff are triggered only once.
                IsExploding = false;
                if (!AchievementsManager.IsDone(AchievementType.Fireworks))
                {
                    AchievementsManager.UnlockAchievement(AchievementType.Fireworks);
                }
            }
        }
    }
}
