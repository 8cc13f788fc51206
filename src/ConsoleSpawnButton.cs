/*
 * Single-use button. The first click while IsClickable activates a preassigned duck and registers
 * it with GeneralManager, disables the collider, starts the click animation and plays the sound
 * after audioDelay.
 */
using UnityEngine;

public class ConsoleSpawnButton : ClickableItem
{
    Animator animator;
    [SerializeField] DuckManager duckToSpawn;
    [SerializeField] GeneralManager generalManager;
    AudioSource spawnSource;
    Collider colliderToClick;
    [SerializeField] float audioDelay = 0.5f;

    void Start()
    {
        animator = GetComponent<Animator>();
        colliderToClick = GetComponent<Collider>();
        spawnSource = GetComponent<AudioSource>();
    }

    void OnMouseDown()
    {
        if (duckToSpawn != null && IsClickable)
        {
            IsClickable = false;
            colliderToClick.enabled = false;
            animator.SetBool("IsClicked", true);
            spawnSource.PlayDelayed(audioDelay);
            duckToSpawn.gameObject.SetActive(true);
            generalManager.AddDuck(duckToSpawn, duckToSpawn.duckID, true, true);
            // Clearing the reference makes every later click do nothing, even if IsClickable is
            // set again.
            duckToSpawn = null;
        }
    }
}
