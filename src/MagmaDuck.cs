/*
 * On trigger contact, it lights any FlammableDuck or Heater on the other collider. If this duck is
 * itself flammable, it does so only while on fire.
 */
using UnityEngine;

public class MagmaDuck : MonoBehaviour
{
    public FlammableDuck AlsoFlammable;
    void Start()
    {
        AlsoFlammable = GetComponent<FlammableDuck>();
    }

    void OnTriggerEnter(Collider other)
    {
        if (AlsoFlammable && !AlsoFlammable.OnFire)
            return;
        FlammableDuck flammableDuck = other.GetComponent<FlammableDuck>();
        if (flammableDuck)
        {
            flammableDuck.LightFire();
        }
        Heater heaterDuck = other.GetComponent<Heater>();
        if (heaterDuck)
        {
            heaterDuck.LightFire();
        }
    }
}
