/*
 * Plays the "IsClicked" animation on the first click while clickable, then clears the flag and
 * disables the collider so the object takes no further clicks.
 */
using UnityEngine;

public class AnimatedClickableItem : ClickableItem
{
    [SerializeField] private Animator animator;
    private Collider colliderToClick;

    void Start()
    {
        this.colliderToClick = GetComponent<Collider>();
    }

    private void OnMouseDown()
    {
        if (IsClickable)
        {
            IsClickable = false;
            this.colliderToClick.enabled = false;
            animator.SetBool("IsClicked", true);
        }
    }
}
