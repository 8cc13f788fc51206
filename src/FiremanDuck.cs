/*
 * Sprays water at intervals. Update adds up time, and once it passes a random value between
 * RandTimesEvent.x and .y it plays the water effect and sound, enables the box trigger, and pushes
 * the duck backward along its local z by ForceToApply. RemoveForce undoes all of this after
 * EffectLasting seconds. While Watering is set, a burning FlammableDuck that enters the trigger is
 * put out and WateryHelp is unlocked. The timer does not advance in no-action state.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class FiremanDuck : MonoBehaviour
{
    [SerializeField]
    public ParticleSystem WaterFx;
    public float EffectLasting;
    public float ForceToApply;
    public Vector2 RandTimesEvent;
    public float TimeEvent;
    public float EventTimer;
    public bool Watering;
    BoxCollider colliderWater;

    [SerializeField]
    private AudioSource waterSource;
    DuckManager duckManager;

    void Start()
    {
        duckManager = GetComponent<DuckManager>();
        TimeEvent = UnityEngine.Random.Range(RandTimesEvent.x, RandTimesEvent.y);
        colliderWater = GetComponent<BoxCollider>();
    }

    public IEnumerator RemoveForce()
    {
        yield return new WaitForSeconds(EffectLasting);
        GetComponent<ConstantForce>().relativeForce = new Vector3(0, 0, 0);
        colliderWater.enabled = false;
        Watering = false;

        if(waterSource)
            waterSource.Stop();
    }

    void OnTriggerEnter(Collider other)
    {
        FlammableDuck flammable = other.GetComponent<FlammableDuck>();

     
            if (flammable && Watering && flammable.OnFire)
            {
                flammable.TurnOff();

                if (!AchievementsManager.IsDone(AchievementType.WateryHelp))
                    AchievementsManager.UnlockAchievement(AchievementType.WateryHelp);
            }
        
    }

    void Update()
    {
        if (duckManager.IsNoAction)
            return;

        EventTimer += Time.deltaTime; if (EventTimer >= TimeEvent)
        {
            WaterFx.Play();

            if (waterSource)
                waterSource.Play();

            colliderWater.enabled = true;
            GetComponent<ConstantForce>().relativeForce = new Vector3(0, 0, -ForceToApply);
            StartCoroutine(RemoveForce());
            Watering = true;
            // The interval is drawn again after every spray, so the gaps vary between the two
            // bounds.
            TimeEvent = UnityEngine.Random.Range(RandTimesEvent.x, RandTimesEvent.y);
            EventTimer = 0;
        }
    }

}
