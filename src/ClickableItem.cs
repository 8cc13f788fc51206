/*
 * Holds a public IsClickable flag that subclasses check before reacting to clicks; the two virtual
 * methods set and clear it.
 */
using UnityEngine;

public class ClickableItem : MonoBehaviour
{
    public bool IsClickable;

    public virtual void SetClickable()
    {
        IsClickable = true;
    }

    public virtual void RemoveClickable()
    {
        IsClickable = false;
    }
}
