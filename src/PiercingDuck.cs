/*
 * Pierces a flamingo whose tagged collider enters this trigger, looking up FlamingoManager on its
 * parents and skipping one already pierced.
 */
using UnityEngine;

public class PiercingDuck : MonoBehaviour
{  
    void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("flamingo"))
        {
            FlamingoManager flam = other.GetComponentInParent<FlamingoManager>();
            if (flam && !flam.Pierced)
            {
                flam.Pierce();
            }
        }
    }
}
