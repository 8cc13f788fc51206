using UnityEngine;

/// <summary>
/// Popcorn machine: while popEnabled, it throws a copy of popcornPrefab from spawnPoint every
/// popInterval seconds.
/// </summary>
public class PopcornPopper : MonoBehaviour
{
    /// <summary>
    /// Turned on by ClickToActivatePopcorn.
    /// </summary>
    public bool popEnabled;

    [SerializeField] private GameObject popcornPrefab;
    [SerializeField] private Transform spawnPoint;
    [SerializeField] private float popInterval = 0.25f;
    [SerializeField] private float popForce = 2f;
    [SerializeField] private float popSpread = 0.5f;

    private float popTimer;

    private void Update()
    {
        if (!popEnabled)
            return;

        popTimer += Time.deltaTime;
        if (popTimer < popInterval)
            return;

        popTimer = 0;
        GameObject popcorn = Instantiate(popcornPrefab, spawnPoint.position, spawnPoint.rotation);

        // The impulse goes along the spawn point's forward, bent at random by popSpread.
        Rigidbody rb = popcorn.GetComponent<Rigidbody>();
        if (rb)
            rb.AddForce((spawnPoint.forward + Random.onUnitSphere * popSpread) * popForce, ForceMode.Impulse);
    }
}
