/*
 * Runs a cable car through animator triggers, door states and sounds. Start schedules the first
 * GoToIcePool trip after 180 seconds. The other public methods are called from outside this file,
 * and several of them schedule the next trigger through Go. OpenDoorDown sends GoDown after 3 s,
 * and CloseDoorDown sends GoToIcePool again after 120 s.
 */
using System.Collections;
using UnityEngine;

public class Cablecar : MonoBehaviour
{
    [SerializeField] TurnStile turnStile;
    [SerializeField] CableCarCabin cablecarCabin;
    public Animator AnimDoors;
    public Animator CableCarAnimator;

    [SerializeField] AudioSource cableCarSource;
    [SerializeField] AudioSource cableCarDoorsSource;
    /// <summary>
    /// Needs at least six clips. OpenDoor, CloseDoor, OpenDoorDown, CloseDoorDown, OnArriveToPool
    /// and OnStartingGoNextPool play indices 0 to 5 in that order.
    /// </summary>
    public AudioClip[] DoorsSounds;

    void Start()
    {
        StartCoroutine(Go(180f, "GoToIcePool")); //piscina exterior
    }

    /// <summary>
    /// Each call is its own coroutine, so overlapping calls each fire their trigger after their own
    /// delay. The travel sound starts 5 s after the trigger.
    /// </summary>
    IEnumerator Go(float delay, string triggerName)
    {
        yield return new WaitForSeconds(delay);
        CableCarAnimator.SetTrigger(triggerName);
        cableCarSource.PlayDelayed(5f);
    }

    public void OpenDoor()
    {
        AnimDoors.SetBool("DoorOpen", true);
        turnStile.Open();
        cableCarDoorsSource.PlayOneShot(DoorsSounds[0]);
        cablecarCabin.OnOpen();
    }
    public void GoToIndoorPool()
    {
        StartCoroutine(Go(1f, "GoToIndoorPool")); //piscina interior
    }
    public void CloseDoor()
    {
        AnimDoors.SetBool("DoorOpen", false);
        cableCarDoorsSource.PlayOneShot(DoorsSounds[1]);
    }
    public void OpenDoorDown()
    {
        cablecarCabin.OnPrivatePoolArrive();
        AnimDoors.SetBool("PortellOpen", true);
        cableCarDoorsSource.PlayOneShot(DoorsSounds[2]);
        StartCoroutine(Go(3f, "GoDown"));
    }
    public void CloseDoorDown()
    {
        AnimDoors.SetBool("PortellOpen", false);
        cableCarDoorsSource.PlayOneShot(DoorsSounds[3]);
        // This is the same trip Start schedules, so each lower-door close begins another cycle.
        StartCoroutine(Go(120f, "GoToIcePool")); //piscina exterior
    }
    public void OnGoToIcePool()
    {
        cablecarCabin.OnGoToIcePool();
    }

    public void OnArriveToPool()
    {
        cableCarSource.Stop();
        cableCarDoorsSource.PlayOneShot(DoorsSounds[4]);
    }
    public void OnStartingGoNextPool()
    {
        cableCarDoorsSource.PlayOneShot(DoorsSounds[5]);
    }
    public void StartingWheel()
    {
        CableCarAnimator.SetBool("IsMoving", true);
    }
    public void StoppingWheel()
    {
        CableCarAnimator.SetBool("IsMoving", false);
    }

}
