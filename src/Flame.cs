/*
 * Lights any FlammableDuck or Heater whose collider enters this trigger; an object with both has
 * both lit.
 */
using UnityEngine;

public class Flame : MonoBehaviour
{
    void OnTriggerEnter(Collider other)
    {
        FlammableDuck flammable = other.GetComponent<FlammableDuck>();
        if (flammable)
            flammable.LightFire();

        Heater heater = other.GetComponent<Heater>();

        if (heater)
            heater.LightFire();
    }
}
