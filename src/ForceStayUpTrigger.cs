/*
 * Copies Enable into ForceStayUp on any DuckManager above an entering collider, without checking
 * its tag.
 */
using UnityEngine;

public class ForceStayUpTrigger : MonoBehaviour
{
    public bool Enable;

    private void OnTriggerEnter(Collider other)
    {
        var duck = other.GetComponentInParent<DuckManager>();
        if (duck != null)
        {
            duck.ForceStayUp = Enable;
        }
    }
}
