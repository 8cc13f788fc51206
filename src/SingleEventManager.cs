using System.Collections;
using UnityEngine;

/// <summary>
/// One entry of EnvEventsManager.EnvEvents. StartEvent fires the animator trigger, and after
/// duration seconds EnvEventsManager.DeactivateEvent hides the event again.
/// </summary>
public class SingleEventManager : MonoBehaviour
{
    [SerializeField] private string trigger = "Start";
    [SerializeField] private float duration = 30f;

    private Animator anim;
    private EnvEventsManager gestEvents;

    private void Awake()
    {
        anim = GetComponentInChildren<Animator>();
        // Same lookup as UfoDuck: the object named "GeneralManager" carries the EnvEventsManager.
        gestEvents = GameObject.Find("GeneralManager").GetComponent<EnvEventsManager>();
    }

    public void StartEvent()
    {
        anim.SetTrigger(trigger);
        StartCoroutine(EndEvent());
    }

    private IEnumerator EndEvent()
    {
        yield return new WaitForSeconds(duration);
        gestEvents.DeactivateEvent();
    }
}
