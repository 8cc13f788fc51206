/*
 * Sets the linked popper's popEnabled flag when this object's collider is clicked.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class ClickToActivatePopcorn : MonoBehaviour
{
    public PopcornPopper popcornSpawner;

    public void OnMouseDown()
    {
        popcornSpawner.popEnabled = true;
    }


}
