/*
 * When the TimedItem timer ends, looks for a collider carrying BullTargetDuck on duckLayer within
 * detectionRadius and, if one is found, charges at it for navigationDuration seconds. While a
 * target is held, Update overwrites the Rigidbody velocity toward it every frame and slerps the
 * rotation to face it. StopNavigation clears the target to end the charge. Activated also requires
 * the DuckManager not to be in no-action state.
 */
using System.Collections;
using UnityEngine;

public class BullDuck : TimedItem
{
    [SerializeField]
    private float lerpSpeed = 1;
    [SerializeField]
    private float detectionRadius = 30;
    [SerializeField]
    protected float navigationSpeed = 15;
    [SerializeField]
    protected float navigationDuration = 3;
    [SerializeField]
    private LayerMask duckLayer;

    protected bool isLerping;

    protected ConstantForce constForce;
    protected GameObject targetDuck;
    protected Rigidbody rb;
    protected DuckManager dm;

    public override bool Activated { get { return base.Activated && !dm.IsNoAction; } }

    private void Awake()
    {
        constForce = GetComponent<ConstantForce>();
        rb = GetComponent<Rigidbody>();
        dm = GetComponent<DuckManager>();
    }

    protected GameObject GetTargetDuck()
    {
        // Returns the first match in whatever order OverlapSphere yields, not the nearest one;
        // returns null when no collider in range carries the component.
        Collider[] foundObjects = Physics.OverlapSphere(transform.position, detectionRadius, duckLayer);
        foreach(Collider col in foundObjects)
        {
            BullTargetDuck targetDuck = col.GetComponent<BullTargetDuck>();
            if(targetDuck != null)
            {
                return targetDuck.gameObject;
            }
        }
        return null;
    }

    protected IEnumerator StopNavigation()
    {
        yield return new WaitForSeconds(navigationDuration);
        targetDuck = null;
    }

    protected override void Update()
    {
        base.Update();

        if (targetDuck)
        {
            Vector3 targetDir = (targetDuck.transform.position - transform.position);
            rb.velocity = targetDir.normalized * navigationSpeed;
            transform.rotation = Quaternion.Slerp(transform.rotation, Quaternion.LookRotation(targetDir, Vector3.up), Time.deltaTime * lerpSpeed);
        }
    }

    protected override void OnTimerEnd()
    {
        targetDuck = GetTargetDuck();
        if (targetDuck)
        {
            StartCoroutine(StopNavigation());
        }
    }
}
