using System.Collections;
using UnityEngine;

/// <summary>
/// The UFO that EnvEventsManager.StartUfo activates: it flies from where it starts to hoverHeight
/// above DuckTarget, starts the duck's abduction (UfoDuck.StartRob), hovers for abductionTime while
/// the duck rises, then calls EnvEventsManager.EndUfo, which hides it.
/// </summary>
public class UfoManager : MonoBehaviour
{
    public GameObject DuckTarget;

    [SerializeField] private float speed = 10f;
    [SerializeField] private float hoverHeight = 15f;
    [SerializeField] private float abductionTime = 6f;

    private Vector3 startPosition;
    private EnvEventsManager gestEvents;

    private void Awake()
    {
        startPosition = transform.position;
        // Same lookup as UfoDuck: the object named "GeneralManager" carries the EnvEventsManager.
        gestEvents = GameObject.Find("GeneralManager").GetComponent<EnvEventsManager>();
    }

    private void OnEnable()
    {
        // Every abduction starts from the same place.
        transform.position = startPosition;
        StartCoroutine(Abduct());
    }

    private IEnumerator Abduct()
    {
        // The target is followed while it floats. A duck removed on the way ends the event.
        while (DuckTarget != null)
        {
            Vector3 toTarget = DuckTarget.transform.position + Vector3.up * hoverHeight - transform.position;
            float step = speed * Time.deltaTime;
            if (toTarget.sqrMagnitude <= step * step)
            {
                transform.position += toTarget;
                break;
            }

            transform.position += toTarget.normalized * step;
            yield return null;
        }

        if (DuckTarget != null)
        {
            DuckTarget.GetComponent<UfoDuck>().StartRob();
            yield return new WaitForSeconds(abductionTime);
        }

        gestEvents.EndUfo();
    }
}
