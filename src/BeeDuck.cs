/*
 * Makes a duck circle a flower after it enters a trigger object named FlowerTrigger. Each frame
 * the duck turns toward a direction perpendicular to the line to the flower and keeps a fixed
 * horizontal speed along its forward, and the Bee achievement is unlocked. The target is dropped
 * once it is more than 14 units away. While the DuckManager is in no-action state, the target is
 * kept but the duck does not steer.
 */
using UnityEngine;

public class BeeDuck : MonoBehaviour
{
    private GameObject flowerTarget;
    /// <summary>
    /// Kept squared so it can be compared with sqrMagnitude without a square root: 14 * 14 = 196.
    /// </summary>
    private float flowerMaxDistSqr = 14 * 14;
    [SerializeField]
    private float rotationAroundFlowerSpeed = 5;
    DuckManager duckManager;
    Rigidbody rb;


    void Start()
    {
        rb = GetComponent<Rigidbody>();
        duckManager = GetComponent<DuckManager>();
    }

    void OnTriggerEnter(Collider other)
    {
        if (other.name == "FlowerTrigger")
        {
            flowerTarget = other.gameObject;
        }
    }

    void Update()
    {
        if(flowerTarget != null)
        {
            Vector3 distance = flowerTarget.transform.position - transform.position;
            if(distance.sqrMagnitude > flowerMaxDistSqr)
            {
                flowerTarget = null;
                return;
            }
          
            if (duckManager.IsNoAction)
                return;

            distance.Normalize();
            transform.forward =  Vector3.RotateTowards(transform.forward, Quaternion.Euler(0,-90,0)*distance, Time.deltaTime* 10, 0);
            var oldVelocity = transform.forward * rotationAroundFlowerSpeed;
            // Only x and z are replaced, so gravity and buoyancy still decide the vertical
            // velocity.
            rb.velocity = new Vector3(oldVelocity.x, rb.velocity.y, oldVelocity.z);

            if (!AchievementsManager.IsDone(AchievementType.Bee))
                AchievementsManager.UnlockAchievement(AchievementType.Bee);
        }
    }
}
