using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A duck with random stain vfx followed by an automatic material change.
/// </summary>
public class SpyDuck : MonoBehaviour
{
    private DuckManager dm;
    public ParticleSystem StainVfx;
    public ParticleSystem PuffEffect;
    public Material SecondMat;
    public Vector2 RandTimesEvent;
    public float TimeEvent;
    public float EventTimer;
    public float EffectLasting;
    /// <summary>
    /// The stain and material change happen once per duck.
    /// </summary>
    public bool Happened = false;

    // Start is called before the first frame update
    void Start()
    {
        TimeEvent = Random.Range(RandTimesEvent.x, RandTimesEvent.y);
        dm = GetComponent<DuckManager>();
    }
    //The material change
    public IEnumerator ChangeMat()
    {
        yield return new WaitForSeconds(EffectLasting);
        PuffEffect.Play();
        // Only the first MeshRenderer found among the children is changed. Assigning .material
        // gives that renderer its own copy.
        GetComponentInChildren<MeshRenderer>().material = SecondMat;

    }
    // Update is called once per frame
    void Update()
    {
        if (!Happened && !dm.IsNoAction)
        {
            // The timer pauses during no-action and stops for good once the effect has happened.
            EventTimer += Time.deltaTime;
        }

        if(EventTimer >= TimeEvent)
        {
            StainVfx.Play();
            StartCoroutine(ChangeMat());
            // The reset keeps the check below from firing again, since the timer no longer grows.
            EventTimer = 0f;
            Happened = true;
        }
    }
}
