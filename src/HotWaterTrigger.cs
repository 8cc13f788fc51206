/*
 * Sets IsMelting on an IcedDuck whose duck-tagged collider enters this trigger, and clears it when
 * that collider leaves.
 */
using UnityEngine;

public class HotWaterTrigger : MonoBehaviour
{
    private void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("duck"))
        {
            // Tagged ducks without an IcedDuck component are ignored.
            var icedDuck = other.GetComponentInParent<IcedDuck>();
            if (icedDuck && !icedDuck.IsMelting)
            {
                icedDuck.IsMelting = true;
            }
        }
    }

    private void OnTriggerExit(Collider other)
    {
        if (other.CompareTag("duck"))
        {
            var icedDuck = other.GetComponentInParent<IcedDuck>();
            if (icedDuck && icedDuck.IsMelting)
            {
                icedDuck.IsMelting = false;
            }
        }
    }
}
