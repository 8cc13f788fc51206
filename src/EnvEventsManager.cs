/*
 * Drives ambient scene changes from the day/night flag of the Enviro manager. On each change it
 * swaps the tube and light materials between index 0 for day and index 1 for night, and switches
 * the pool lights one by one. At night, in weather index 2 or below, it plays a falling star from
 * time to time. By day, while nothing is running, a timer starts a random event, and
 * DeactivateEvent frees the slot afterwards.
 */
using Enviro;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Names one material slot, NumMat, on a renderer, and the materials for it: objMats[0] by day and
/// objMats[1] by night.
/// </summary>
[System.Serializable]
public class EmissiveObj
{
    public MeshRenderer meshObj;
    public Material[] objMats;
    public int NumMat;
}

public class EnvEventsManager : MonoBehaviour
{
    public Vector2 RandTimeEvent;
    public float TimeEvent;
    public float EventTimer;
    /// <summary>
    /// Index into EnvEvents of the running or last event; -1 at start lets any index be drawn.
    /// </summary>
    public int LastEvent;
    /// <summary>
    /// Day/night state already applied, compared each frame with the Enviro flag to detect a
    /// change.
    /// </summary>
    public bool IsNight;

    public Vector2 RandEmissionTime;
    public float EmissionTime;
    public float TimerEmission;

    public GameObject[] EnvEvents;

    public ParticleSystem FallingStar;
    public GameObject Ufo;

    public GameObject[] PoolLights;

    public GameObject TubeObj;
    public Material[] TubeMats;
    public EmissiveObj[] LightObjs;

    public Transform FireworkPoint;

    public bool IsHappening;

    private int randNum;

    private MeteoManager GestMeteo;

    // Start is called before the first frame update
    void Start()
    {
        GestMeteo = GetComponent<MeteoManager>();
        TimeEvent = Random.Range(RandTimeEvent.x, RandTimeEvent.y);
        LastEvent = -1;

        EmissionTime = Random.Range(RandEmissionTime.x, RandEmissionTime.y);
    }

    public void DeactivateFlamingo(GameObject flamingo)
    {
        Destroy(flamingo);
    }

    public void DeactivateEvent()
    {
        EnvEvents[LastEvent].SetActive(false);
        IsHappening = false;
    }

    public void StartUfo(GameObject duck)
    {
        Ufo.GetComponent<UfoManager>().DuckTarget = duck;
        Ufo.SetActive(true);
    }

    public void EndUfo()
    {
        Ufo.SetActive(false);
    }

    public int currentLight;

    /// <summary>
    /// Waits 0.25 s, advances currentLight and shows that light, then starts a new copy of itself
    /// until the last light is reached. Update sets currentLight to 0 and handles light 0 itself.
    /// </summary>
    public IEnumerator TurnOnLight()
    {
        yield return new WaitForSeconds(0.25f);
        currentLight++;
        if (currentLight >= PoolLights.Length)
            yield break;

        PoolLights[currentLight].SetActive(true);

        if (currentLight < PoolLights.Length - 1)
        {
            StartCoroutine(TurnOnLight());
        }
    }

    /// <summary>
    /// Same quarter-second chain as TurnOnLight, but it hides each light.
    /// </summary>
    public IEnumerator TurnOffLight()
    {
        yield return new WaitForSeconds(0.25f);
        currentLight++;
        if (currentLight >= PoolLights.Length)
            yield break;

        PoolLights[currentLight].SetActive(false);

        if (currentLight < PoolLights.Length - 1)
        {
            StartCoroutine(TurnOffLight());
        }
    }

    // Update is called once per frame
    void Update()
    {
        if (IsNight && !EnviroManager.instance.isNight) // Return to day
        {
            currentLight = 0;
            PoolLights[currentLight].SetActive(false);

            if (TubeObj) TubeObj.GetComponent<MeshRenderer>().material = TubeMats[0];

            foreach (var obj in LightObjs)
            {
                var materials = obj.meshObj.materials;
                materials[obj.NumMat] = obj.objMats[0];
                obj.meshObj.materials = materials;
            }

            StartCoroutine(TurnOffLight());

            IsNight = false;
        }
        else if (!IsNight && EnviroManager.instance.isNight) // Start night 
        {
            currentLight = 0;
            PoolLights[currentLight].SetActive(true);

            if (TubeObj) TubeObj.GetComponent<MeshRenderer>().material = TubeMats[1];

            foreach (var obj in LightObjs)
            {
                var materials = obj.meshObj.materials;
                materials[obj.NumMat] = obj.objMats[1];
                obj.meshObj.materials = materials;
            }

            StartCoroutine(TurnOnLight());

            IsNight = true;
        }

        // Falling stars happen only at night and when the weather index is 2 or lower.
        if (IsNight && GestMeteo.currentWeather <= 2)
        {
            TimerEmission += Time.deltaTime;
            if (TimerEmission >= EmissionTime)
            {
                FallingStar.Play();
                EmissionTime = Random.Range(RandEmissionTime.x, RandEmissionTime.y);
                TimerEmission = 0;

                if (!AchievementsManager.IsDone(AchievementType.FallingStar))
                {
                    AchievementsManager.UnlockAchievement(AchievementType.FallingStar);
                }
            }
        }

        // The event timer stays frozen while an event runs and all night.
        if (!IsHappening && !IsNight) { EventTimer += Time.deltaTime; }

        if (EventTimer >= TimeEvent)
        {
            randNum = Random.Range(0, EnvEvents.Length);

            // Redraws until the pick differs from the last event. With a single event the repeat
            // is allowed, because otherwise the loop could never end.
            while (randNum == LastEvent && EnvEvents.Length > 1)
            {
                randNum = Random.Range(0, EnvEvents.Length);
            }

            //Can't start hot air balloon at night
            if (EnvEvents[randNum].name == "HotAirBalloon" && IsNight)
            {
                // The rejected draw restarts the timer from zero instead of drawing another event.
                EventTimer = 0;
                return;
            }

            EnvEvents[randNum].SetActive(true);
            EnvEvents[randNum].GetComponent<SingleEventManager>().StartEvent();
            LastEvent = randNum;
            IsHappening = true;

            TimeEvent = Random.Range(RandTimeEvent.x, RandTimeEvent.y);
            EventTimer = 0;
        }
    }
}
