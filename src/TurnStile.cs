/*
 * Opens and closes a barrier and tells the snowplough when to run. Open enables the push and count
 * triggers, but raises OnTurnstileOpen only once the ice pool holds a duck. Until then, Update
 * rechecks every 3 to 10 seconds. Close cancels that wait, disables the triggers and raises
 * OnTurnstileClose.
 */
using UnityEngine;

public class TurnStile : MonoBehaviour
{
    [SerializeField] private IcePool icePool;
    private Animator barrierAnim;
    private float checkDucksInPoolCounter;

    private GameObject pushTrigger;
    private CountDucksTrigger countTrigger;

    public OnTurnstileOpenEvent OnTurnstileOpen;
    public OnTurnstileCloseEvent OnTurnstileClose;

    private void Start()
    {
        barrierAnim = GetComponent<Animator>();
        // Children are found by position: child 1 is the push trigger and child 2 is the counter,
        // which is given a back-reference to this turnstile.
        pushTrigger = transform.GetChild(1).gameObject;
        countTrigger = transform.GetChild(2).GetComponent<CountDucksTrigger>();
        countTrigger.TurnStile = this;
    }

    public void Open()
    {
        barrierAnim.SetBool("BarrierOpen", true);
        pushTrigger.SetActive(true);
        countTrigger.gameObject.SetActive(true);
        countTrigger.ResetCounter();
        // Without subscribers, nothing is raised and no recheck is scheduled.
        if (OnTurnstileOpen != null)
        {
            if (icePool.NumDucksInIcePool > 0)
            {
                OnTurnstileOpen();
            }
            else
            {
                // The recheck delay is random, between 3 and 10 seconds.
                checkDucksInPoolCounter = Random.Range(3f, 10f);
            }
        }
    }

    public void Close()
    {
        // Zeroing the counter stops a pending open from firing after the turnstile has closed.
        checkDucksInPoolCounter = 0;
        pushTrigger.SetActive(false);
        countTrigger.gameObject.SetActive(false);
        barrierAnim.SetBool("BarrierOpen", false);
        if (OnTurnstileClose != null)
        {
            OnTurnstileClose();
        }
    }

    private void Update()
    {
        if (checkDucksInPoolCounter > 0)
        {
            checkDucksInPoolCounter -= Time.deltaTime;
            if (checkDucksInPoolCounter <= 0)
            {
                if (icePool.NumDucksInIcePool > 0)
                {
                    OnTurnstileOpen();
                }
                else
                {
                    // The pool is still empty, so a new delay is drawn and the wait continues.
                    checkDucksInPoolCounter = Random.Range(3f, 10f);
                }
            }
        }
    }
}
