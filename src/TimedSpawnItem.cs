/*
 * Each time the inherited timer ends, launches a copy of itemToSpawn from spawnPoint with an
 * impulse along spawnPoint's forward axis.
 */
using UnityEngine;

public class TimedSpawnItem : TimedItem
{
    [SerializeField] private GameObject itemToSpawn;
    [SerializeField] private Transform spawnPoint;
    [SerializeField] private float spawnForce;

    protected DuckManager dm;

    public override bool Activated
    {
        get
        {
            // While the DuckManager on the same object reports IsNoAction, the timer does not
            // fire.
            return base.Activated && !dm.IsNoAction;
        }
    }

    private void Awake()
    {
        dm = GetComponent<DuckManager>();
    }

    protected override void OnTimerEnd()
    {
        SpawnItem();
    }

    protected void SpawnItem()
    {
        GameObject point = Instantiate(itemToSpawn, spawnPoint.position, spawnPoint.rotation);

        point.SetActive(true);
        point.GetComponent<Rigidbody>().AddForce(spawnPoint.forward * spawnForce, ForceMode.Impulse);
    }
}
