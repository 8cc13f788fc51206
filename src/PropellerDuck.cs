/*
 * Periodically fires a trick on a floating duck. After a random interval it starts an animation,
 * sound and water effect and sets a ConstantForce pushing forward, or upward when IsHat is set,
 * and RemoveForce clears that force after EffectLasting. Ducks without a hat also flip an
 * underwater state on a separate random timer, which disables buoyancies and weakens and then
 * hides the head buoy. Hat ducks lose their buoyancies 2 seconds after launch, get them back in
 * RemoveForce, and are turned upright by Update meanwhile. Nothing runs while DuckManager reports
 * IsNoAction.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Simulates a series of random handstands or tricycle turns. Duck with random vfx.
/// </summary>
public class PropellerDuck : MonoBehaviour
{

    public float EffectLasting;
    public float ForceToApply;
    public Vector2 RandTimesEvent;
    public float TimeEvent;
    public float EventTimer;
    public bool IsHat;
    public Animator anim;
    public ParticleSystem VfxWater;
    public Vector2 RandTimeUnderwater;
    private float nextSwitchUnderWaterTime;
    private bool isUnderWater;
    private bool hatIsOn;

    private Rigidbody rb;
    private DuckManager duckManager;
    private float headBuoyStartStrength;
    private GameObject[] buoyancies;

    [SerializeField]
    private AudioSource heliSource;

    void Start()
    {
        // The x and y components of RandTimesEvent act as the minimum and maximum seconds between
        // tricks.
        TimeEvent = Random.Range(RandTimesEvent.x, RandTimesEvent.y);
        nextSwitchUnderWaterTime = Time.time + Random.Range(RandTimeUnderwater.x, RandTimeUnderwater.y);
        rb = GetComponent<Rigidbody>();
        duckManager = GetComponent<DuckManager>();
        buoyancies = duckManager.Buoyancies;

        if (duckManager.HeadBuoy)
        {
            // This value is kept so that SwitchUnderwaterStatus can restore the head's buoyancy
            // when the duck resurfaces.
            headBuoyStartStrength = duckManager.HeadBuoy.buoyancyStrength;
        }
    }

    //APPLICA FORZA COSTANTE PER UN TEMPO DEFINITO
    public IEnumerator RemoveForce()
    {
        yield return new WaitForSeconds(EffectLasting);
        // The whole relative force is zeroed, which also removes any random push stacked on it by
        // AddForce.
        GetComponent<ConstantForce>().relativeForce = new Vector3(0f, 0f, 0f);
        anim.SetBool("Activate", false);

        if (heliSource)
        {
            heliSource.Stop();
        }

        if (VfxWater)
        {
            VfxWater.Stop();
        }

        if (hatIsOn)
        {
            duckManager.SetBuoyanciesStatus(true);
            hatIsOn = false;
        }
    }

    private void SwitchUnderwaterStatus()
    {
        isUnderWater = !isUnderWater;

        // The loop stops before the last element, so the final entry of buoyancies is never
        // toggled here.
        for (int i = 0; i < buoyancies.Length - 1; i++)
        {
            buoyancies[i].SetActive(!isUnderWater);
        }

        if (isUnderWater)
        {
            // The strength is made near zero at once, and the head object itself is deactivated
            // 1.5 seconds later by DisableHeadWithDelay.
            duckManager.HeadBuoy.buoyancyStrength = 0.0001f;
            StartCoroutine(DisableHeadWithDelay());            
        }
        else
        {
            duckManager.HeadBuoy.buoyancyStrength = headBuoyStartStrength;
            // The head is reactivated because DisableHeadWithDelay may have turned it off.
            duckManager.HeadBuoy.gameObject.SetActive(true);
        }

        
    }

    private IEnumerator DisableHeadWithDelay()
    {
        yield return new WaitForSeconds(1.5f);
        duckManager.HeadBuoy.gameObject.SetActive(false);
    }

    private IEnumerator DisableBuoyanciesWithDelay()
    {
        yield return new WaitForSeconds(2f);
        duckManager.SetBuoyanciesStatus(false);
    }

    private IEnumerator AddForce(Vector3 force)
    {
        yield return new WaitForSeconds(1.8f);
        // The push is added with +=, so 1.8 seconds after the trick starts it stacks on the thrust
        // Update set.
        GetComponent<ConstantForce>().relativeForce += force;
        Debug.Log("Random Force");
    }

    //SE L'ANATRA SI QUASI FERMA, APPLICA FORZA RANDOM
    private void AddRandomForceIfStationary()
    {
        // A squared speed below 0.5 means a speed under about 0.71 units per second.
        if (rb.velocity.sqrMagnitude < 0.5f)
        {
            Vector3 randomForce = new Vector3(Random.Range(-20f, 20f), 0f, Random.Range(-20f, 20f));
            StartCoroutine(AddForce(randomForce));
        }
    }
    
    //AGGORNAMENTO VARIABILI POST VFX E VISIVE
    void Update()
    {
        if (duckManager.IsNoAction)
        {
            return;
        }

        EventTimer += Time.deltaTime;
        // For example, with RandTimesEvent (5, 10) and a drawn TimeEvent of 7.3, the trick fires
        // once EventTimer reaches 7.3. A new interval is then drawn and the timer resets.
        if (EventTimer >= TimeEvent)
        {
            anim.SetBool("Activate", true);

            if (heliSource)
            {
                heliSource.Play();
            }

            if (!IsHat)
            {
                // Velocity is checked before the new thrust is set, so it reflects the duck's
                // motion before the trick.
                AddRandomForceIfStationary();
                GetComponent<ConstantForce>().relativeForce = new Vector3(0f, 0f, ForceToApply);
            }
            else
            {
                hatIsOn = true;
                AddRandomForceIfStationary();
                GetComponent<ConstantForce>().relativeForce = new Vector3(0f, ForceToApply, 0f);
                StartCoroutine(DisableBuoyanciesWithDelay());
            }
            
                       
            StartCoroutine(RemoveForce());

            if (VfxWater)
            {
                VfxWater.Play();
            }

            TimeEvent = Random.Range(RandTimesEvent.x, RandTimesEvent.y);
            EventTimer = 0f;
        }
        // Hat ducks never pass this first test, so for them the else branch runs each frame while
        // hatIsOn is set.
        if (Time.time > nextSwitchUnderWaterTime && !IsHat)
        {
            nextSwitchUnderWaterTime = Time.time + Random.Range(RandTimeUnderwater.x, RandTimeUnderwater.y);
            SwitchUnderwaterStatus();
        }
        else if(hatIsOn)
        {
            // Only yaw is kept, so the slerp at rate deltaTime × 5 levels out pitch and roll.
            var rot = Quaternion.Euler(new Vector3(0f, transform.eulerAngles.y, 0f));
            transform.rotation = Quaternion.Slerp(transform.rotation, rot, Time.deltaTime * 5f);
        }
    }
}
