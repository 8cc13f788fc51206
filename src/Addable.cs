/*
 * Picks up an item through a click and an animation. A click starts the "IsClicked" animation, and
 * OnAnimationEnd then adds the item to the inventory, hides this object and starts a glitch filter
 * and sound. When the timed glitch ends, StopGlitch pauses the game, opens the inventory panel and
 * plays the error sound.
 */
using UnityEngine;

public class Addable : ClickableItem
{
    [SerializeField] private Item itemToAdd;

    [SerializeField] private PauseManager pauseManager;
    [SerializeField] private GameObject inventoryUI;
    [SerializeField] private AudioSource errorSource;
    [SerializeField] private AudioClip errorSound;

    [Header("Glitch")]
    [SerializeField] private CameraFilterPack_FX_Glitch1 glitchFX;
    [SerializeField] private float timeToStopAfterAnimation = 1.0f;
    [SerializeField] private AudioSource glitchSFX;

    private Animator anim;

    void Start()
    {
        anim = GetComponent<Animator>();
    }


    private void OnMouseDown()
    {
        // Clearing the flag before the animation starts means further clicks are ignored while it
        // plays.
        if (IsClickable)
        {
            IsClickable = false;
            anim.SetBool("IsClicked", true);
        }
    }

    public void OnAnimationEnd()
    {
        glitchFX.enabled = true;
        glitchSFX.Play();
        // StopGlitch runs timeToStopAfterAnimation seconds later, 1 by default.
        Invoke("StopGlitch", timeToStopAfterAnimation);
        InventoryManager.Instance.AddItem(itemToAdd);
        gameObject.SetActive(false);   
    }

    void StopGlitch()
    {
        glitchFX.enabled = false;
        glitchSFX.Stop();
        pauseManager.PauseGame();
        inventoryUI.SetActive(true);
        errorSource.PlayOneShot(errorSound);
    }

    public Item GetRelatedItem()
    {
        return this.itemToAdd;
    }
}
