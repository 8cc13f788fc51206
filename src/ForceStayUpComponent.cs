/*
 * While ForceStayUp is set, slerps in FixedUpdate toward the current yaw with pitch and roll
 * removed, at rate LerpSpeed.
 */
using UnityEngine;

public class ForceStayUpComponent : MonoBehaviour, IForceStayUp
{
    public float LerpSpeed = 3;

    public bool ForceStayUp { get; set; }

    void FixedUpdate()
    {
        if (ForceStayUp)
        {
            Quaternion targetRotation = Quaternion.Euler(new Vector3(0, transform.eulerAngles.y, 0));
            transform.rotation = Quaternion.Slerp(transform.rotation, targetRotation, Time.deltaTime * LerpSpeed);
        }
    }
}
