/*
 * While the environment reports night, it spins the object and cycles both lights through their
 * gradients. It also enables a trigger that makes ducks with a DancerDuck component dance while
 * inside it. When night ends, the lights and trigger switch off and every current dancer is
 * stopped and dropped from the list.
 */
using Enviro;
using System.Collections.Generic;
using UnityEngine;

public class DiscoDuck : MonoBehaviour
{
    /// <summary>
    /// Ducks currently dancing; membership keeps a duck from being started or stopped twice.
    /// </summary>
    List<DancerDuck> dancers;
    [SerializeField]
    private Collider danceTrigger;
    [SerializeField]
    public Light FirstLight;
    public Light SecondLight;
    public float RotSpeed;
    public Gradient FirstGrad;
    public Gradient SecondGrad;
    public bool IsNight;

    void Start()
    {
        dancers = new List<DancerDuck>();
    }

    void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.CompareTag("duck"))
        {
            // Looked up on parents, so a collider on a child of the duck still counts.
            DancerDuck d = other.GetComponentInParent<DancerDuck>();
            if (d && !dancers.Contains(d))
            {
                dancers.Add(d);
                d.Dance(true);
            }
        }
    }

    private void OnTriggerExit(Collider other)
    {
        if (other.gameObject.CompareTag("duck"))
        {
            DancerDuck d = other.GetComponentInParent<DancerDuck>();
            if (d && dancers.Contains(d))
            {
                d.Dance(false);
                dancers.Remove(d);
            }
        }
    }

    /// <summary>
    /// Stops each dancer and empties the list directly rather than relying on exit events.
    /// </summary>
    private void OnNightEnd()
    {
        danceTrigger.enabled = false;
        for(int i = 0; i < dancers.Count; i++)
        {
            dancers[i].Dance(false);
        }
        dancers.Clear();
    }

    void Update()
    {

        if (IsNight)
        {
            transform.Rotate(0, RotSpeed * Time.deltaTime, 0);
            // Time/2 ping-pongs between 0 and 1, so the colours cross each gradient in two seconds
            // and return in the next two; at Time.time 3 the step is 0.5.
            float step = Mathf.PingPong(Time.time / 2, 1);
            FirstLight.color = FirstGrad.Evaluate(step);
            SecondLight.color = SecondGrad.Evaluate(step);
        }
        
        // IsNight mirrors the environment, so each branch runs once per transition.
        if (IsNight && !EnviroManager.instance.isNight)
        {
            FirstLight.enabled = false;
            SecondLight.enabled = false;
            IsNight = false;
            OnNightEnd();
        }
        else if (!IsNight && EnviroManager.instance.isNight)
        {
            FirstLight.enabled = true;
            SecondLight.enabled = true;
            IsNight = true;
            danceTrigger.enabled = true;
        }
    }
}
