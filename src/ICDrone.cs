/*
 * On enable, picks one duck from the children of the first child and activates it. SpawnDuck then
 * drops that duck into the physics world and registers it, and OnAnimationEnd hides the drone.
 */
using UnityEngine;

public class ICDrone : MonoBehaviour
{
    DuckManager duckToSpawn;
    [SerializeField] GeneralManager generalManager;
    [SerializeField] TimedDrone timedDrone;

    // Start is called before the first frame update
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {

    }
    private void OnEnable()
    {
        Transform ducksParent = transform.GetChild(0);
        if (ducksParent.childCount > 0)
        {
            int ducki;
            // Random.Range with ints excludes the upper bound, so this picks index 0 to count−1.
            // When only one duck is left, TimedDrone.Deactivate is called.
            if (ducksParent.childCount > 1)
            {
                ducki = Random.Range(0, ducksParent.childCount);
            }
            else
            {
                ducki = 0;
                timedDrone.Deactivate();
            }
            duckToSpawn = ducksParent.GetChild(ducki).GetComponent<DuckManager>();
            duckToSpawn.gameObject.SetActive(true);
        }
    }

    public void SpawnDuck()
    {

        if (duckToSpawn)
        {
            // Turning kinematic off and enabling buoyancy lets the duck fall freely. Clearing the
            // reference afterwards makes a second call do nothing.
            duckToSpawn.GetComponent<Rigidbody>().isKinematic = false;
            duckToSpawn.SetBuoyanciesStatus(true);
            // Unparenting removes the duck from ducksParent, so the next OnEnable chooses among
            // one fewer child.
            duckToSpawn.transform.parent = null;
            generalManager.AddDuck(duckToSpawn, duckToSpawn.duckID, true, true);

            duckToSpawn = null;
        }

    }

    public void OnAnimationEnd()
    {
        gameObject.SetActive(false);
    }

}
