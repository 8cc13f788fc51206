/*
 * When the timer ends, runs a bubble sequence: the inflate animation and chewing sound start, and
 * after timeToGoUp seconds an upward ConstantForce of forceToApply is switched on. After
 * timeToExplode more seconds the force is cleared and its object disabled, a pop sound plays, and
 * the renderer takes the gum material. ResetMaterial puts back the material captured in Awake ten
 * seconds later. Activated also requires the DuckManager not to be in no-action state.
 */
using System.Collections;
using UnityEngine;

public class ChewingumDuck : TimedItem
{
    [SerializeField]
    private float timeToGoUp = 8;
    [SerializeField]
    private float timeToExplode = 2;
    [SerializeField]
    private float forceToApply=1;
    [SerializeField]
    private ConstantForce bubbleForce;
    [SerializeField]
    private Material gumMat;
    [SerializeField]
    private MeshRenderer mr;
    protected Vector3 bubbleStartPosition;
    private Material standardMat;
    [SerializeField]
    private AudioSource chewSource;
    [SerializeField]
    private AudioClip chewBoopSound;

    protected DuckManager dm;
    [SerializeField]
    private Animator animator;

    public override bool Activated { get { return base.Activated && !dm.IsNoAction; } }

    private void Awake()
    {
        // Captured before any swap, so ResetMaterial has the original material to restore.
        standardMat = mr.material;
        dm = GetComponent<DuckManager>();
    }

    protected override void OnTimerEnd()
    {
        StartCoroutine(Inflate());
    }

    protected IEnumerator Inflate()
    {
        animator.SetBool("isInflating", true);
        chewSource.Play();
        yield return new WaitForSeconds(timeToGoUp);
        bubbleForce.gameObject.SetActive(true);
        bubbleForce.force = new Vector3(0, forceToApply, 0);      
        yield return new WaitForSeconds(timeToExplode);
        animator.SetBool("isInflating", false);
        chewSource.PlayOneShot(chewBoopSound);
        bubbleForce.force = Vector3.zero;
        bubbleForce.gameObject.SetActive(false);
        mr.material = gumMat;
        StartCoroutine(ResetMaterial());
    }

    protected IEnumerator ResetMaterial()
    {
        yield return new WaitForSeconds(10);
        mr.material = standardMat;
    }
}
