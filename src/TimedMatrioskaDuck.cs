using UnityEngine;

/// <summary>
/// A duck that spawns another, smaller, duck after a certain amount of time.
/// From "Matrioska Duck" to "Catalept Duck" to "Strong-arm Duck" to "Little Duck", potentially infinite.
/// </summary>
public class TimedMatrioskaDuck : TimedItem
{
	//REFERENCES TO DUCK TO SPAWN
	GeneralManager generalManager;
    DuckManager dm;
    //OBJECT TO SPAWN
    [SerializeField] private GameObject minionToSpawn;
    [SerializeField] private AudioSource popAudio;

    /// <summary>
    /// The timer also counts as inactive while the duck is in no-action state.
    /// </summary>
    public override bool Activated => base.Activated && !dm.IsNoAction;
    //FIND GENERAL MANAGER
    protected override void Start()
    {
        base.Start();
        generalManager = FindObjectOfType<GeneralManager>();
        dm = GetComponent<DuckManager>();
    }
	//SPAWN REFERENCED DUCK
    protected override void OnTimerEnd()
    {
        // Unparenting first lets the smaller duck move independently of the one that carried it.
        minionToSpawn.transform.parent = null;
        minionToSpawn.SetActive(true);
        if (popAudio)
        {
            popAudio.Play();
        }
        DuckManager manager = minionToSpawn.GetComponent<DuckManager>();
        // Registering the spawned duck with GeneralManager is what counts it as a new duck in
        // play.
        generalManager.AddDuck(manager, manager.duckID, true);
    }
}
