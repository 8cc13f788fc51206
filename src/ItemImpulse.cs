/*
 * On click while IsClickable, pushes the rigidbody with an impulse of magnitude speed in a random
 * horizontal direction.
 */
using UnityEngine;

public class ItemImpulse : ClickableItem
{
    [SerializeField] Rigidbody rb;
    [SerializeField] float speed;

    Vector3 GetRandomDirection2D()
    {
        // Zeroing y and renormalising turns a random unit vector into a horizontal unit direction.
        var dir = Random.onUnitSphere;
        dir.y = 0;
        return dir.normalized;
    }

    void OnMouseDown()
    {
        if (IsClickable)
        {
            var force = GetRandomDirection2D() * speed;
            rb.AddForce(force, ForceMode.Impulse);
        }
    }
}
