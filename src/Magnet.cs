/*
 * When another duck's Magnet enters this trigger, it becomes the partner. Each frame the parent
 * ConstantForce then points along the line between the two owners, toward the partner for unlike
 * poles and away for like ones. Leaving the trigger clears the partner and the force. Start reads
 * Owner, so Owner must already be set by then.
 */
using UnityEngine;

public class Magnet : MonoBehaviour
{
    private ConstantForce magneticForce;
    private Magnet otherMagnet;
    public MagnetDuck Owner;
    public char MagneticPoleSign;

    private float force = 10;

    DuckManager duckManager;

    void Start()
    {
        duckManager = Owner.GetComponent<DuckManager>();
        magneticForce = transform.parent.GetComponent<ConstantForce>();
    }

    void Update()
    {
        if (duckManager.IsNoAction)
            return;

        MagneticUpdate();
    }


    private void MagneticUpdate()
    {
        if (otherMagnet != null)
        {
            // Not normalized, so the force grows with distance: owners 3 units apart give a
            // magnitude of 3 * 10 = 30.
            Vector3 dir = (otherMagnet.Owner.transform.position - Owner.transform.position) * force;

            if (otherMagnet.MagneticPoleSign == MagneticPoleSign)
                dir = -dir;
            magneticForce.force = dir;
        }
    }

    void OnTriggerEnter(Collider other)
    {
        Magnet magnet = other.GetComponent<Magnet>();

        if (magnet != null)
        {
            if (otherMagnet == null || magnet.Owner != otherMagnet.Owner)
            {
                otherMagnet = magnet;
                if (!AchievementsManager.IsDone(AchievementType.Magnetic))
                    AchievementsManager.UnlockAchievement(AchievementType.Magnetic);
            }
        }
    }

    void OnTriggerExit(Collider other)
    {
        Magnet magnet = other.GetComponent<Magnet>();
        if (magnet != null)
        {
            if (magnet == otherMagnet)
            {
                otherMagnet = null;
                magneticForce.force = Vector3.zero;
                Debug.Log("Exit Magnet");
            }
        }
    }
}
