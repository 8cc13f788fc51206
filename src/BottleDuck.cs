/*
 * Breaks the bottle once when OnCrash is called, and the crashed flag turns later calls into
 * no-ops. The intact mesh is swapped for the broken one, and a glass piece and a ship are
 * unparented and pushed with impulses. The BottleBroke achievement is then unlocked.
 */
using UnityEngine;

public class BottleDuck : MonoBehaviour, ICrashable
{
    Rigidbody rb;
    bool crashed;
    [SerializeField]
    private GameObject glassPiece;
    [SerializeField]
    private GameObject ship;

    [SerializeField]
    private GameObject brokenMesh;
    [SerializeField]
    private GameObject normalMesh;

    [SerializeField]
    private AudioSource glassSource;

    void Awake()
    {
        rb = GetComponent<Rigidbody>();
    }

   

    public void OnCrash()
    {
        if (crashed)
            return;

        crashed = true;

        glassSource.Play();
        normalMesh.SetActive(false);
        brokenMesh.SetActive(true);

        // The piece is detached before the impulse, so it moves on its own Rigidbody instead of
        // following the duck.
        glassPiece.transform.parent = null;
        glassPiece.SetActive(true);
        glassPiece.GetComponent<Rigidbody>().AddForce(glassPiece.transform.forward * 8, ForceMode.Impulse);
        
        ship.transform.parent = null;
        // The ship gets a Rigidbody only here, so it has no physics before the crash; its first
        // child's collider is enabled and all its children are shown.
        Rigidbody shipRb = ship.AddComponent<Rigidbody>();
        shipRb.angularDrag = 1;
        ship.transform.GetChild(0).GetComponent<Collider>().enabled = true;
        for (int i = 0; i < ship.transform.childCount; i++)
            ship.transform.GetChild(i).gameObject.SetActive(true);
        shipRb.AddForce(glassPiece.transform.forward * 2, ForceMode.Impulse);


        if (!AchievementsManager.IsDone(AchievementType.BottleBroke))
            AchievementsManager.UnlockAchievement(AchievementType.BottleBroke);

    }
}
