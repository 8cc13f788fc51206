/*
 * Spawns an item in two steps. The timer end starts the door-opening animation and plays a sound
 * one second later. An animation event then calls SpawnItem, which creates the item under the
 * duck's transform, makes it non-kinematic and pushes it along spawnPoint's forward axis.
 */
using UnityEngine;

public class TimedYatta : TimedItem
{
    [SerializeField] protected GameObject itemToSpawn;
    [SerializeField] protected Transform spawnPoint;
    [SerializeField] protected float spawnForce;
    [SerializeField] protected DuckManager dm;

    [SerializeField] AudioSource yattaSource;
    [SerializeField] AudioClip yattaDropSound;

    protected Animator animator;

    protected GameObject spawnedItem;

    public override bool Activated
    {
        get
        {
            return base.Activated && !dm.IsNoAction;
        }
    }

    private void Awake()
    {
        animator = GetComponent<Animator>();
    }

    protected override void OnTimerEnd()
    {
        animator.SetTrigger("openYattaDoor");
        yattaSource.PlayDelayed(1f);
    }

    /// <summary>
    /// Method being called by animation event
    /// </summary>
    public void SpawnItem()
    {
        spawnedItem = Instantiate(itemToSpawn, spawnPoint.position, spawnPoint.rotation, dm.transform);
        spawnedItem.SetActive(true);
        if (spawnedItem)
        {
            // Unparenting lets the now-physical item move freely instead of following the duck.
            spawnedItem.transform.parent = null;

            var rb = spawnedItem.GetComponent<Rigidbody>();
            rb.isKinematic = false;
            rb.AddForce(spawnPoint.forward * spawnForce, ForceMode.Impulse);
            yattaSource.PlayOneShot(yattaDropSound);

            spawnedItem = null;
        }
    }

}
