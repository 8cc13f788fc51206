/*
 * Half a second after this object enters a trigger tagged water, enables the collider on its
 * second child.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// legacy
/// </summary>
public class SinkingDucks : MonoBehaviour
{
    private void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("water"))
        {
            StartCoroutine(SinkDuck());
        }
    }

    public IEnumerator SinkDuck()
    {
        yield return new WaitForSeconds(0.5f);
        transform.GetChild(1).GetComponent<Collider>().enabled = true;
    }
}
