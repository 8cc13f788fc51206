/*
 * Runs one scene of a duck-watching game. It builds the pool of spawnable ducks from the added
 * sets and spawns ducks on a growing timer, either through Addressables or from pre-placed
 * seasonal ducks. It moves the camera rig after the current duck, onto a fixed hotspot, or into a
 * duck's point of view. Each unpaused frame, Update runs the spawn timer, the camera follow,
 * input, and the underwater golf-ball achievement check, in that order. The Ducks list and the
 * CurrentDuck index are shared by input, camera and spawning code, and hotspot index 0 is the
 * duck-following view the other hotspots return to. Awake publishes the static Instance and caches
 * the mouse-look component; Start reads the save through the Saves singleton and builds the spawn
 * pool.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.AddressableAssets;
using HighlightPlus;
using UnityEngine.ResourceManagement.AsyncOperations;
using Random = UnityEngine.Random;
using System.Linq;
using UnityEngine.SceneManagement;

public class GeneralManager : MonoBehaviour
{
    /// <summary>
    /// Minimum seconds between two quacks of the current duck; CheckInput pushes nextQuackTime this
    /// far ahead after each quack.
    /// </summary>
    [SerializeField] private float quackDelay = 0.3f;
    /// <summary>
    /// Time.time when selection mode began; Update compares the time since then against the
    /// mouse-look idle time to hand over to the cinematic camera.
    /// </summary>
    private float duckSelectionStartedAt;
    private SettingsFile settings;

    public float CameraSpeed = 250f;
    /// <summary>
    /// Seconds after a duck or hotspot change during which CameraUpdate uses its slower follow
    /// rate.
    /// </summary>
    private float switchTime = 1.0f;

    [SerializeField] private Text ducksCounterTxt;

    #region Counters
    public bool NeedToSave;
    public float TimeSpawn;
    public float SpawnTimer = 0;
    private float spawnAccumulator;

    [SerializeField] private bool seasonEvent = true;
    #endregion

    private float nextQuackTime;

    #region Locations stuff
    [Header("Hotspots")]
    [SerializeField] private List<Hotspot> hotspots;
    /// <summary>
    /// Index into hotspots of the active view; 0 is the duck-following view, and any other index
    /// places the rig at that hotspot.
    /// </summary>
    private int currentHotspotIndex;

    [SerializeField] private HotspotIdentifier radioHotspot;
    #endregion

    // Music stuff
    [Space]
    public AudioSource[] MusicTracks;

    // Ducks stuff
    #region Ducks
    public DuckManager base1Duck;
    public List<GameObject> Ducks;
    /// <summary>
    /// Index into Ducks of the followed duck; -1 means none is selected, and AddDuck then makes the
    /// next added duck current.
    /// </summary>
    public int CurrentDuck = 0;
    public HighlightManager HighlightManager;
    public GameObject AlienDuck;
    public Transform SpawnPoint;

    // Set Manager stuff
    [Header("Sets")]
    [SerializeField] private DuckSet baseSet;

    // Camera stuff
    public GameObject CameraRig;
    public GameObject CameraSunChair;

    // Showers
    public GameObject[] WatShowers;
    public float TimeShower;
    public float ShowerTimer = 0;
    #endregion

    public bool OnSunChair = false;

    // UI
    #region UI
    [SerializeField] private Image duckCooldownParent;
    public Image DuckCooldown;
    #endregion

    /// <summary>
    /// Counts down from switchTime after a change; while it is above zero, CameraUpdate eases
    /// toward the duck instead of using the faster follow.
    /// </summary>
    private float switchCounter;

    #region Spawning
    // Gets all ducks from the sets and creates dictionaries to then spawn ducks.
    private Dictionary<string, AssetReference> ducksToSpawn;
    /// <summary>
    /// Every spawnable duck, kept whole while ducksToSpawn shrinks, so spawns can repeat a duck
    /// once the fresh ones run out.
    /// </summary>
    private Dictionary<string, AssetReference> allDucks;
    /// <summary>
    /// When true, SpawnUpdate halts the timer; it is toggled with Y and held true while saved ducks
    /// are being respawned.
    /// </summary>
    private bool spawnStop = false;

    /// <summary>
    /// Seconds accumulated toward the next spawn; Save() copies it into the save and Start restores
    /// it.
    /// </summary>
    private float spawnCounter;
    /// <summary>
    /// Spawn interval in seconds; it starts at baseSpawnTime and after each spawn becomes
    /// baseSpawnTime plus the saved accumulator.
    /// </summary>
    private float nextSpawnTime = 0.0f;
    private float baseSpawnTime = 120.0f;
    /// <summary>
    /// Upper bound for the saved accumulator. Starting from 0, the interval becomes 130 s after the
    /// first spawn and grows 10 s per spawn until it stays at 520 s.
    /// </summary>
    private float maxSpawnAccumulator = 400f;
    private float spawnIncremental = 10f;
    #endregion

    private SmoothMouseLook mouseLook;
    private Suimono.Core.Suimono_UnderwaterFog underWaterFX;

    public GameObject GolfBall;

    #region Player stuffer
    private bool duckSelectionMode;
    private LayerMask interactableMasks;

    /// <summary>
    /// Local rotation of the camera child while following a duck, applied again when the view
    /// returns to hotspot 0.
    /// </summary>
    private Quaternion duckRotation;
    private PauseManager pauseManager;
    private CollectManager CollGest;
    #endregion

    /// <summary>
    /// While true, CameraUpdate places the camera at the current duck using
    /// duckPOVOffsetMultiplier, and Update runs camera code even in selection mode.
    /// </summary>
    private bool duckPOVmode;
    [SerializeField] private Vector3 duckPOVOffsetMultiplier;

    #region Turbo
    [SerializeField] private GameObject turboPoster;
    #endregion

    /// <summary>
    /// Hotspot whose look limits, zoom and distance are currently applied to mouseLook;
    /// SwitchSunChair reapplies them only when the target differs or a change is forced.
    /// </summary>
    private int configuredHotspotID = 0;

    public static GeneralManager Instance;

    public bool DuckSelectionMode { get => duckSelectionMode; }
    /// <summary>
    /// Fraction of the current interval already elapsed: 60 of 120 seconds gives 0.5. Update feeds
    /// the same ratio to the cooldown bar.
    /// </summary>
    public float SpawnPercentage { get => spawnCounter / nextSpawnTime; }
    public bool SpawnStop { get => spawnStop; }
    public bool CanStartAutocamera => !duckPOVmode && !duckSelectionMode;

    public EventHandler OnFirstClueDiscovered;

    #region Season Event
    [SerializeField] private Transform seasonDucksParent;
    public bool CanSwitchHotSpotWithButton = true;

    /// <summary>
    /// Pre-placed seasonal ducks taken from the children of seasonDucksParent and shuffled in
    /// Start; random spawns take them in list order.
    /// </summary>
    private List<DuckManager> seasonDucks = new List<DuckManager>();
    /// <summary>
    /// Number of seasonal ducks handed out by random spawns, used as the next index into
    /// seasonDucks.
    /// </summary>
    private int seasonDucksSpawned;

    // Container Open
    [SerializeField] private ParticleSystem seasonOpenContainerFX;
    /// <summary>
    /// One of these pitches is picked at random each time a season container is opened.
    /// </summary>
    private float[] seasonOpenContainerPitches = { 0.5f, 0.75f, 1.25f, 1.5f };
    private AudioSource seasonOpenContainerAudioSource;

    /// <summary>
    /// Static shortcut that reads the flag through the instance set in Awake, so it can only be
    /// used after Awake has run.
    /// </summary>
    public static bool SeasonEvent => Instance.seasonEvent;
    #endregion

    private void Awake()
    {
        // Both lookups run once here; CameraUpdate, SwitchSunChair and the golf-ball check all go
        // through these cached components.
        mouseLook = CameraRig.GetComponent<SmoothMouseLook>();
        underWaterFX = mouseLook.camTarget.GetComponent<Suimono.Core.Suimono_UnderwaterFog>();

        // (refresh rate <= 100Hz) means the screen runs at about 60Hz,
        // so vsync = 1 locks the game at the refresh rate too (60hz)
        // (else refresh rate > 100Hz) means the screen runs at about 120hz,
        // so vsync count 2 locks the fps at 60hz
        if (Screen.currentResolution.refreshRate <= 100)
        {
            QualitySettings.vSyncCount = 1;
        }
        else
        {
            QualitySettings.vSyncCount = 2;
        }


        // Unity runs every Awake in a loaded scene before any Start, so other components can reach
        // this manager through Instance or SeasonEvent from their own Start.
        Instance = this;

        // The container effect is optional; when it is absent, no audio source is cached.
        if (seasonOpenContainerFX != null)
        {
            seasonOpenContainerAudioSource = seasonOpenContainerFX.GetComponent<AudioSource>();
        }
    }

    private void Start()
    {
        settings = Saves.instance.GetSettings();

        pauseManager = GetComponent<PauseManager>();
        CollGest = GetComponent<CollectManager>();

        // Mask for the selection-mode raycast, so only ducks, season containers and hotspot
        // colliders can be clicked.
        interactableMasks = (1 << LayerMask.NameToLayer("Entity")) | (1 << LayerMask.NameToLayer("Season_Container")) | (1 << LayerMask.NameToLayer("Hotspots"));

        AchievementsManager.NumDucks = baseSet.TotalDucks;

        // Builds ducksToSpawn and allDucks and, for a loaded save, starts the coroutine that
        // respawns the saved ducks.
        SetDuckSpawn();
        nextSpawnTime = baseSpawnTime;
        spawnAccumulator = -spawnIncremental;

        DuckUIManager.instance.GetUI("Duck1Base").Activate();
        DuckNames temp = DuckUIManager.instance.GetDuckName("Duck1Base");
        // The saved counter resumes the spawn timer where the last session left off.
        spawnCounter = Saves.instance.GetSave().spawnCounter;
        base1Duck.duckID = "Duck1Base";
        base1Duck.GeneralManager = this;

        // A loaded game keeps its saved interval; a new game writes the base interval into the
        // save so later saves start from it.
        if (Saves.instance.GetSave().isLoading)
        {
            nextSpawnTime = Saves.instance.GetSave().nextSpawnTime;
            SpawnTimer = Saves.instance.GetSave().spawnCounter;
        }
        else
        {
            Saves.instance.GetSave().nextSpawnTime = nextSpawnTime;
        }

        if (temp != null)
        {
            DuckUIManager.instance.GetUI("Duck1Base").SetName(temp.duckName);
            base1Duck.NameChanged(temp.duckID, temp.duckName);
        }

        // Season ducks already sit in the scene as children of this parent and are collected here
        // rather than loaded.
        if (seasonDucksParent.childCount > 0)
        {
            seasonDucks = new List<DuckManager>(seasonDucksParent.childCount);
            for (int i = 0; i < seasonDucksParent.childCount; i++)
            {
                seasonDucks.Add(seasonDucksParent.GetChild(i).GetComponent<DuckManager>());
            }

            // shuffle the list
            for (int i = seasonDucks.Count - 1; i > 0; i--)
            {
                // Integer Random.Range excludes its upper bound, so i + 1 lets index i swap with
                // itself. This Fisher–Yates shuffle gives random season spawns a new order each
                // session.
                int rand = UnityEngine.Random.Range(0, i + 1);
                var temp2 = seasonDucks[rand];
                seasonDucks[rand] = seasonDucks[i];
                seasonDucks[i] = temp2;
            }
        }

        AchievementsManager.Init();
    }

    public void EnableDuckPOV(Vector3 offset)
    {
        duckPOVmode = true;
        duckPOVOffsetMultiplier = offset;

        // Setting both zoom limits to 4 with Fixed on locks the zoom; DisableDuckPOV forces a
        // hotspot reconfigure to restore the normal limits.
        mouseLook.zoomMin = 4;
        mouseLook.zoomMax = 4;

        mouseLook.Fixed = true;
        mouseLook.SetZoom(mouseLook.zoomMax);
    }

    public void DisableDuckPOV()
    {
        // Forcing the change makes SwitchSunChair reapply hotspot 0's limits even when it is
        // already the configured hotspot, which undoes the zoom lock from EnableDuckPOV.
        if (duckPOVmode)
            SwitchSunChair(0, true);
    }

    private void SetDuckSpawn()
    {
        // Runs first so that a seasonal set it adds is included in the sets read on the next line.
        SeasonalDucksRetroComp();
        List<DuckSet> tempSets = SetsManager.instance.GetAddedSets();
        List<Dictionary<string, AssetReference>> ducksPerRarity = new List<Dictionary<string, AssetReference>>();

        // Slots 0, 1 and 2 hold common, rare and super rare ducks, and they are merged into
        // ducksToSpawn in that slot order below.
        for (int f = 0; f < 3; f++)
        {
            ducksPerRarity.Add(new Dictionary<string, AssetReference>());
        }

        for (int i = 0; i < tempSets.Count; i++)
        {
            // The seasonal set contributes only ducks the player has already found, through
            // SetSeasonalSpawn.
            if (tempSets[i].GetID() == "SeasonalSet")
            {
                SetSeasonalSpawn(tempSets[i], ref ducksPerRarity);
                continue;
            }

            List<DuckEntry> commonDucks = new List<DuckEntry>(tempSets[i].GetCommonDucks());
            List<DuckEntry> rareDucks = new List<DuckEntry>(tempSets[i].GetRareDucks());
            List<DuckEntry> superRareDucks = new List<DuckEntry>(tempSets[i].GetSuperRareDucks());

            for (int j = 0; j < commonDucks.Count; j++)
            {
                // Dictionary.Add throws on a duplicate key, so a duck ID may appear only once
                // across all sets and rarities.
                ducksPerRarity[0].Add(commonDucks[j].duckID, commonDucks[j].duckRef);
            }

            for (int k = 0; k < rareDucks.Count; k++)
            {
                ducksPerRarity[1].Add(rareDucks[k].duckID, rareDucks[k].duckRef);
            }

            for (int h = 0; h < superRareDucks.Count; h++)
            {
                ducksPerRarity[2].Add(superRareDucks[h].duckID, superRareDucks[h].duckRef);
            }
        }

        ducksToSpawn = new Dictionary<string, AssetReference>(SetsManager.instance.TotalDucks);

        for (int i = 0; i < ducksPerRarity.Count; i++)
        {
            for (int j = 0; j < ducksPerRarity[i].Count; j++)
            {
                // Entries are copied one rarity slot after another, so slot 0 goes in before slots
                // 1 and 2.
                KeyValuePair<string, AssetReference> temp = ducksPerRarity[i].ElementAt(j);
                ducksToSpawn.Add(temp.Key, temp.Value);
            }
        }

        allDucks = new Dictionary<string, AssetReference>();

        // we can't just do "allDucks = ducksToSpawn;" because it creates a ref to the same dict.
        // we don't want the same reference, because then when removing a duck from the ducksToSpawn the allDucks would change too
        foreach (var duck in ducksToSpawn)
        {
            allDucks.Add(duck.Key, duck.Value); 
        }

        // A loaded save respawns the ducks it had in the scene; the coroutine runs over the
        // following frames, not within this call.
        if (Saves.instance.GetSave().isLoading)
        {
            StartCoroutine(SpawnDucks(Saves.instance.GetSave().inSceneDucks));
        }

        // maxDucks is the size of the full pool, in which seasonal ducks count only once found.
        Saves.instance.GetSave().maxDucks = allDucks.Count;
    }

    /// <summary>
    /// Adds the seasonal set for saves whose scene holds a seasonal duck although the set was never
    /// added; it returns early when the set is already added or no ducks are saved.
    /// </summary>
    private void SeasonalDucksRetroComp()
    {
        var sets = SetsManager.instance.GetAddedSets();

        for (int i = 0; i < sets.Count; i++)
        {
            if (sets[i].GetID() == "SeasonalSet")
                return;
        }

        var inSceneDucks = Saves.instance.GetSave().inSceneDucks;

        if (inSceneDucks.Count == 0)
            return;

        // Only the common list of the seasonal set is checked, and the first match adds the set
        // and stops.
        var seasonalDuck = SetsManager.instance.GetSet("SeasonalSet").GetCommonDucks();

        for (int i = 0; i < seasonalDuck.Count; i++)
        {
            if (inSceneDucks.Contains(seasonalDuck[i].duckID))
            {
                SetsManager.instance.AddSet("SeasonalSet", true);
                return;
            }
        }
    }

    /// <summary>
    /// Adds to the common slot only those seasonal common ducks listed in ducksFound; the list is
    /// filled in place and the ref is never reassigned.
    /// </summary>
    private void SetSeasonalSpawn(DuckSet seasonalSet, ref List<Dictionary<string, AssetReference>> ducksPerRarity)
    {
        var commonDucks = seasonalSet.GetCommonDucks();
        for (int i = 0; i < commonDucks.Count; i++)
        {
            if (Saves.instance.GetDucks().ducksFound.Contains(commonDucks[i].duckID))
            {
                ducksPerRarity[0].Add(commonDucks[i].duckID, commonDucks[i].duckRef);
            }
        }
    }

    public GameObject GetCurrentDuck()
    {
        return Ducks[CurrentDuck];
    }

    public void SwitchOnRandomHotSpot()
    {
        int randomIndex;
        do
        {
            // Integer Random.Range excludes its max, so indices run from 1 to Count - 1. The duck
            // view at 0 is never picked, nor is the current hotspot or one excluded from the auto
            // camera.
            randomIndex = Random.Range(1, hotspots.Count);
        } while (randomIndex == currentHotspotIndex || hotspots[randomIndex].ExcludeFromAutoCamera);

        SwitchSunChair(randomIndex);
    }

    /// <summary>
    /// Moves the view to hotspot index, or with -1 to the next hotspot not excluded from the auto
    /// camera. It fires OnExit on the old hotspot and OnEnter on the new one, and always leaves POV
    /// mode.
    /// </summary>
    public void SwitchSunChair(int index = -1, bool forceChange = false)
    {
        duckPOVmode = false;
        mouseLook.Fixed = false;

        OnSunChair = !OnSunChair;
        hotspots[currentHotspotIndex].OnExit?.Invoke();
        int oldHotspot = currentHotspotIndex;

        if (index == -1)
        {
            // With four hotspots, current index 3 and none excluded, the index goes to 4, wraps to
            // 0, and the view returns to the duck.
            do
            {
                currentHotspotIndex++;
                if (currentHotspotIndex >= hotspots.Count)
                    currentHotspotIndex = 0;
            } while (hotspots[currentHotspotIndex].ExcludeFromAutoCamera);

            ShowCursor(false);
        }
        else
        {
            currentHotspotIndex = index;
            // A chosen hotspot decides cursor visibility itself; cycling with -1 always hides and
            // locks the cursor.
            ShowCursor(hotspots[currentHotspotIndex].ShowCursorAfterClicked);
        }

        // Leaving the duck view tells the followed duck that its selection is over; CurrentDuck is
        // -1 when there is no duck.
        if (oldHotspot == 0 && currentHotspotIndex != 0 && CurrentDuck >= 0)
        {
            Ducks[CurrentDuck].GetComponent<DuckManager>().OnDuckSelectionEnd();
        }

        int newHotspotID = currentHotspotIndex;
        Hotspot newHotspot = hotspots[newHotspotID];
        newHotspot.OnEnter?.Invoke();

        Transform camera = CameraRig.transform.GetChild(0);

        // Index 0 follows a duck: the camera child gets back its stored rotation, and the switch
        // counter restarts so CameraUpdate eases the rig to the duck.
        if (newHotspotID == 0)
        {
            camera.localRotation = duckRotation;
            ResetSwitchCounter();

            OnSunChair = false;
            duckRotation = camera.localRotation;
        }
        else
        {
            // Other hotspots zero the child's rotation and place the rig at the hotspot's
            // transform; ForceRotation keeps mouseLook in step with that rotation.
            camera.localRotation = Quaternion.identity;

            CameraRig.transform.localRotation = newHotspot.GetPosition().rotation;
            mouseLook.ForceRotation(CameraRig.transform.localRotation);
            CameraRig.transform.position = newHotspot.GetPosition().position;

            OnSunChair = true;
        }

        // Limits are reapplied only when the target differs from the configured hotspot or the
        // change is forced; otherwise the previous limits and zoom stay.
        if (newHotspotID == configuredHotspotID && !forceChange)
            return;

        mouseLook.minimumY = newHotspot.GetMinY();
        mouseLook.maximumY = newHotspot.GetMaxY();
        mouseLook.minimumX = newHotspot.GetMinX();
        mouseLook.maximumX = newHotspot.GetMaxX();
        mouseLook.MinDistance = newHotspot.GetMinDistance();
        mouseLook.MaxDistance = newHotspot.GetMaxDistance();

        mouseLook.zoomMax = newHotspot.GetZoomMax();
        mouseLook.zoomMin = newHotspot.GetZoomMin();

        // Only the z of the camera child changes, which sets its distance from the rig for this
        // hotspot.
        camera.localPosition = new Vector3(camera.localPosition.x, camera.localPosition.y, newHotspot.ZDistance());

        mouseLook.SetZoom(mouseLook.zoomMax);

        configuredHotspotID = currentHotspotIndex;
    }

    /// <summary>
    /// Ends selection on the current duck, then moves CurrentDuck; the switch counter restarts so
    /// the camera eases to the new duck.
    /// </summary>
    public void ChangeDuck(int duckIndex = -1)
    {
        if (CurrentDuck >= 0)
            Ducks[CurrentDuck].GetComponent<DuckManager>().OnDuckSelectionEnd();

        // With -1, the index walks forward and wraps, skipping ducks marked CantBeSelected: Count
        // 3 and CurrentDuck 2 gives 0, and from -1 it starts at 0. Otherwise duckIndex is used as
        // given, so an empty list leaves CurrentDuck at -1.
        if (duckIndex == -1 && Ducks.Count > 0)
        {
            do
            {
                CurrentDuck = (CurrentDuck + 1) % Ducks.Count;
            } while (Ducks[CurrentDuck].GetComponent<DuckManager>().CantBeSelected);
        }
        else
            CurrentDuck = duckIndex;

        ResetSwitchCounter();
    }

    private void ResetSwitchCounter()
    {
        switchCounter = switchTime;
    }

    public void RemoveDuck(GameObject duckToRemove, bool destroy = true)
    {
        // The current duck is remembered by object, not index, because removal shifts later
        // indices: with [A, B, C], C current and A removed, CurrentDuck becomes 1.
        GameObject currentDuck = Ducks[CurrentDuck];
        Ducks.Remove(duckToRemove);
        ducksCounterTxt.text = Ducks.Count.ToString();

        CurrentDuck = Ducks.IndexOf(currentDuck);
        // If the removed duck was current, IndexOf gives -1 and ChangeDuck(-1) picks the next
        // selectable duck from index 0, or leaves -1 when the list is empty.
        if (currentDuck == duckToRemove || CurrentDuck == -1)
        {
            ChangeDuck(-1);
        }

        // With destroy false, the GameObject is left to the caller.
        if (destroy)
            Destroy(duckToRemove);
    }

    /// <summary>
    /// Instantiates the alien prefab at the spawn point with a fixed ID and the base set, marks it
    /// found (saving only the first time), and adds it to Ducks without recording it in
    /// inSceneDucks.
    /// </summary>
    public void SpawnAlienDuck()
    {
        GameObject newDuck = Instantiate(AlienDuck);
        newDuck.GetComponent<DuckManager>().GeneralManager = this;
        newDuck.GetComponent<DuckManager>().duckID = "Duck46Alien";
        newDuck.GetComponent<DuckManager>().set = baseSet;

        DuckUIManager.instance.GetUI("Duck46Alien").Activate();
        DuckNames temp = DuckUIManager.instance.GetDuckName("Duck46Alien");

        if (temp != null)
        {
            newDuck.GetComponent<DuckManager>().NameChanged(temp.duckID, temp.duckName);
        }

        if (!Saves.instance.GetDucks().ducksFound.Contains("Duck46Alien"))
        {
            Saves.instance.GetDucks().ducksFound.Add("Duck46Alien");
            Saves.instance.GetDucks().Save();
        }

        newDuck.transform.position = SpawnPoint.position;
        Ducks.Add(newDuck);
    }

    /// <summary>
    /// Function to respawn the ducks that the player has spawned previously
    /// </summary>
    /// <param name="ducks">Ducks to spawn</param>
    /// <returns></returns>
    private IEnumerator SpawnDucks(List<string> ducks)
    {
        // Held true so SpawnUpdate doesn't start a timed spawn while saved ducks reappear.
        spawnStop = true;
        for (int i = 0; i < ducks.Count; i++)
        {
            // Each saved duck starts about 0.95 s after the previous one; saveSpawn false keeps
            // its ID from being added to inSceneDucks a second time.
            yield return new WaitForSeconds(0.95f);
            StartCoroutine(SpawnDuckAsync(ducks[i], false));
        }
        // Spawning goes on as the cooldown bar shows it, so a Y press during the respawn is kept.
        spawnStop = !duckCooldownParent.gameObject.activeSelf;
    }

    private DuckManager SpawnSeasonDuck(int duckId)
    {
        // Season ducks are already in the scene, so spawning one just activates it and detaches it
        // from seasonDucksParent; duckId indexes the current seasonDucks list.
        var temp2 = seasonDucks[duckId].gameObject;
        temp2.SetActive(true);
        temp2.transform.parent = null;
        return seasonDucks[duckId];
    }

    /// <summary>
    /// Function that adds a duck to the game
    /// </summary>
    /// <returns>Function that operates the spawning of a duck</returns>
    private IEnumerator SpawnDuckAsync(string fixedID = null, bool saveSpawn = true)
    {
        NeedToSave = true;

        GameObject newDuck = null;
        // One draw per spawn, used below to narrow the random pick to the front part of the
        // dictionary.
        float percentile = UnityEngine.Random.Range(0.0f, 1.0f);
        bool isSeasonDuck = false;

        string getterString;

        // if the string is not in the common ducks
        if (seasonEvent && fixedID != null && !allDucks.ContainsKey(fixedID))
        {
            // First path: during the season event, a saved ID that isn't in the Addressables pool
            // names a pre-placed season duck, which is found by ID, spawned and removed from
            // seasonDucks.
            DuckManager seasonDuckManager = null;
            getterString = fixedID;
            for (int i = 0; i < seasonDucks.Count; i++)
            {
                if (seasonDucks[i].duckID == fixedID)
                {
                    seasonDuckManager = SpawnSeasonDuck(i);
                    seasonDucks.RemoveAt(i);
                    newDuck = seasonDuckManager.gameObject;
                    break;
                }
            }

            // the duck is not in the season ducks pool, so we return
            if (seasonDuckManager == null)
            {
                // No matching season duck is left, so the coroutine ends with nothing spawned and
                // nothing recorded.
                yield break;
            }
        }
        else if (fixedID == null && seasonEvent && seasonDucksSpawned < seasonDucks.Count && UnityEngine.Random.Range(0, 100) >= 50)
        {
            // Second path: a timed spawn during the season event, while unspawned season ducks
            // remain, takes the next one in shuffled order half the time, since Range(0, 100)
            // yields 0 to 99.
            DuckManager seasonDuck = SpawnSeasonDuck(seasonDucksSpawned);
            seasonDucksSpawned++;
            getterString = seasonDuck.duckID;
            newDuck = seasonDuck.gameObject;
            isSeasonDuck = true;
        }
        else
        {
            AsyncOperationHandle<GameObject> newDuckHandle;
            // Third path prefers ducks not yet spawned from ducksToSpawn, removing each after its
            // load so it isn't picked again before the pool runs out.
            if (ducksToSpawn.Count > 0)
            {
                if (fixedID == null || ducksToSpawn.ContainsKey(fixedID)) // we make sure we're also not checking for our fixedID
                {
                    if (fixedID == null)
                    {
                        // The pick comes from the first (int)(Count * percentile) entries, at
                        // least 1, so earlier entries are likelier: with 20 entries and percentile
                        // 0.5 the index is 0 to 9, and with 0.03 it is 0.
                        int totalDucks = Mathf.Max((int)(ducksToSpawn.Count * percentile), 1);
                        int randomDuck = Random.Range(0, totalDucks);
                        getterString = ducksToSpawn.ElementAt(randomDuck).Key;
                    }
                    else
                    {
                        getterString = fixedID;
                    }

                    Debug.Log(getterString);

                    newDuckHandle = Addressables.LoadAssetAsync<GameObject>(ducksToSpawn[getterString]);

                    // Yielding the handle suspends the coroutine until Addressables finishes
                    // loading the prefab.
                    yield return newDuckHandle;

                    if (newDuckHandle.Result != null)
                    {
                        newDuck = Instantiate(newDuckHandle.Result);
                    }

                    ducksToSpawn.Remove(getterString);

                    // Skips the fallback below, which runs only when ducksToSpawn is empty or
                    // lacks fixedID.
                    goto CreateDuck;
                }
            }

            if (fixedID == null) // if didn't find one in the first step, we try again till we find one, or if we get fixedID, we skip this
            {
                // Same narrowing over the full pool, so once every duck has spawned, a repeat is
                // chosen.
                int totalDucks = Mathf.Max((int)(allDucks.Count * percentile), 1);
                int randomDuck = Random.Range(0, totalDucks);
                getterString = allDucks.ElementAt(randomDuck).Key;
            }
            else
                getterString = fixedID;

            newDuckHandle = Addressables.LoadAssetAsync<GameObject>(allDucks[getterString]);

            yield return newDuckHandle;

            if (newDuckHandle.Result != null)
            {
                newDuck = Instantiate(newDuckHandle.Result);
            }
        }

        CreateDuck:

        if (newDuck != null)
        {
            DuckManager newDuckManager = newDuck.GetComponent<DuckManager>();
            // unlock is !seasonEvent, so during the season event the duck joins Ducks without its
            // UI entry being activated or being marked found.
            AddDuck(newDuckManager, getterString, !seasonEvent);

            newDuck.transform.position = SpawnPoint.position;
            // Recorded IDs are what SpawnDucks replays on the next load.
            if (saveSpawn)
                Saves.instance.GetSave().inSceneDucks.Add(getterString);

            // Only base-set ducks that didn't come through the random season path count toward the
            // collection achievement.
            if (!isSeasonDuck && newDuckManager.set.GetID() == baseSet.GetID())
            {
                AchievementsManager.OnDuckCollected();
            }
        }
        else
        {
            Debug.LogError("Impossibile to find new duck");
        }
    }

    #region Vento
    private void ShowerUpdate()
    {
    }
    #endregion

    private void CameraUpdate()
    {
        if (duckPOVmode)
        {
            // POV mode puts the camera at the duck, offset by z along its forward and y along its
            // up, aiming at a point twice as far forward: with offset (0, 0.5, 1) it sits 1 unit
            // ahead and 0.5 up and aims 2 units ahead.
            GameObject currentDuck = Ducks[CurrentDuck];

            Vector3 newPos = currentDuck.transform.position + (currentDuck.transform.forward * duckPOVOffsetMultiplier.z) + (currentDuck.transform.up * duckPOVOffsetMultiplier.y);
            Vector3 camTarget = currentDuck.transform.position + (currentDuck.transform.forward * duckPOVOffsetMultiplier.z * 2.0f) + (currentDuck.transform.up * duckPOVOffsetMultiplier.y);

            CameraRig.transform.position = newPos;
            Transform camTransform = CameraRig.transform.GetChild(0);
            camTransform.position = newPos;
            camTransform.LookAt(camTarget);
            return;
        }

        // During the switch period or the auto camera, the rig follows at CameraSpeed (0.6 of it
        // under the auto camera), otherwise at ten times it. Lerp clamps t to 1, so 150 at 60 fps
        // (t = 2.5) already snaps; easing only shows when the factor times deltaTime is below 1.
        if (switchCounter > 0 || mouseLook.AutoCameraEnabled)
        {
            switchCounter -= Time.deltaTime;
            if (switchCounter < 0)
                switchCounter = 0;

            float speed = mouseLook.AutoCameraEnabled ? CameraSpeed * 0.6f : CameraSpeed;
            CameraRig.transform.position = Vector3.Lerp(CameraRig.transform.position, Ducks[CurrentDuck].transform.position, Time.deltaTime * speed);
            return;
        }

        CameraRig.transform.position = Vector3.Lerp(CameraRig.transform.position, Ducks[CurrentDuck].transform.position, Time.deltaTime * CameraSpeed * 10);
    }

    #region Input
    private void CheckInput()
    {
        // Outside selection mode only one key action is handled per frame, in this order: quack,
        // hotspot switch, duck change, music mute, spawn toggle.
        if (!duckSelectionMode)
        {
            if (Input.GetMouseButtonDown(0) || Input.GetKeyDown(KeyCode.Space))
            {
                // The current duck quacks only in the duck view, and at most once every quackDelay
                // seconds.
                if (!OnSunChair && Time.time >= nextQuackTime)
                {
                    Ducks[CurrentDuck].GetComponent<DuckManager>().PlaySound();
                    nextQuackTime = Time.time + quackDelay;
                }
            }
            else if (CanSwitchHotSpotWithButton && Input.GetKeyDown(KeyCode.E))
            {
                SwitchSunChair();
            }
            else if (Input.GetKeyDown(KeyCode.Tab))
            {
                ChangeDuck();
            }
            else if (Input.GetKeyDown(KeyCode.M))
            {
                for (int i = 0; i < MusicTracks.Length; i++)
                {
                    // Each track's mute flips on its own, so tracks that start out of step stay
                    // out of step.
                    MusicTracks[i].mute = !MusicTracks[i].mute;
                }
            }
            else if (Input.GetKeyDown(KeyCode.Y))
            {
                // The cooldown bar is shown exactly while spawning runs; SpawnDucks reads its
                // visibility to restore spawnStop after a respawn.
                spawnStop = !spawnStop;
                duckCooldownParent.gameObject.SetActive(!spawnStop);
            }
        }
        else
        {
            // In selection mode, a left click raycasts up to 300 units against the interactable
            // layers and acts on the tag of the hit object.
            if (Input.GetMouseButtonDown(0)
                && Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out RaycastHit hit, 300.0f, interactableMasks))
            {
                switch (hit.transform.gameObject.tag)
                {
                    case "duck":
                        DuckManager duckManager = OnDuckClicked(hit);

                        if (duckManager != null)
                        {
                            if (!duckManager.IsInSeasonContainer)
                                duckManager.PlaySound();
                            else
                            {
                                // OnDuckClicked only returns ducks found in Ducks, so a container
                                // duck is only unlocked here (addToList false) before the
                                // container opens with a random pitch.
                                AddDuck(duckManager, duckManager.duckID, true, false);
                                duckManager.OnSeasonClick();
                                seasonOpenContainerAudioSource.pitch = seasonOpenContainerPitches[Random.Range(0, seasonOpenContainerPitches.Length)];
                                seasonOpenContainerFX.transform.position = duckManager.transform.position;
                                seasonOpenContainerFX.Play();
                                seasonOpenContainerAudioSource.Play();
                            }
                        }

                        break;
                    case "hotspot":
                        // The collider's HotspotIdentifier gives the index into hotspots; hotspots
                        // switched off by DisableHotspot are ignored.
                        int id = hit.transform.GetComponent<HotspotIdentifier>().GetHotspotID();

                        if (hotspots[id].IsClickable)
                        {
                            EndDuckSelection(hotspots[id].ShowCursorAfterClicked);
                            SwitchSunChair(id);
                        }
                        break;
                }
            }
        }

        // A right click toggles selection mode from either state; ending it also restarts the
        // camera switch period.
        if (Input.GetMouseButtonDown(1))
        {
            if (duckSelectionMode == false)
            {
                StartDuckSelection();
            }
            else
            {
                EndDuckSelection();

                ResetSwitchCounter();
            }
        }
    }

    private DuckManager OnDuckClicked(RaycastHit hit)
    {
        // Only objects in Ducks count, and the range check rejects the -1 from IndexOf. The duck
        // becomes current, and the view returns to hotspot 0 before the duck is notified.
        int index = Ducks.IndexOf(hit.transform.gameObject);
        if (index >= 0 && index < Ducks.Count)
        {
            EndDuckSelection(false);

            ChangeDuck(index);
            DuckManager duckManager = Ducks[CurrentDuck].GetComponent<DuckManager>();
            SwitchSunChair(0);

            duckManager.OnDuckClicked();
            return duckManager;
        }
        return null;
    }
    private void StartDuckSelection()
    {
        duckSelectionStartedAt = Time.time;
        duckSelectionMode = true;

        ShowCursor();
        // Mouse look stops while the cursor is free to pick targets.
        mouseLook.enabled = false;

        // The highlighter is switched on with scanning only if it was off; EndDuckSelection turns
        // it off only when it is scanning.
        if (!HighlightManager.gameObject.activeSelf)
        {
            HighlightManager.ScanForTarget = true;
            HighlightManager.gameObject.SetActive(true);
        }
    }

    public void EndDuckSelection(bool showCursor = false)
    {
        duckSelectionMode = false;
        ShowCursor(showCursor);
        mouseLook.enabled = true;

        if (HighlightManager.gameObject.activeSelf && HighlightManager.ScanForTarget)
        {
            HighlightManager.gameObject.SetActive(false);
        }
    }
    #endregion

    #region Spawn function
    // gets called every frame
    private void SpawnUpdate()
    {
        if (spawnStop)
            return;

        spawnCounter += Time.deltaTime;

        if (spawnCounter >= nextSpawnTime)
        {
            SaveFile save = Saves.instance.GetSave();
            
            // The accumulator lives in the save, so the growing interval carries over between
            // sessions; it only grows while below maxSpawnAccumulator.
            if (save.spawnAccumulator < maxSpawnAccumulator)
                save.spawnAccumulator += spawnIncremental;

            spawnCounter = 0f;
            save.nextSpawnTime = baseSpawnTime + save.spawnAccumulator;
            nextSpawnTime = save.nextSpawnTime;

            StartCoroutine(SpawnDuckAsync(null, true));
        }
    }

    #endregion

    private void CheckObjectsInCamera()
    {
        // only achievement there is for completing the game it's using the GolfBall, so we need to check only in that condition
        if (GolfBall && !AchievementsManager.IsDone(AchievementType.GolfBall))
        {
            if (underWaterFX.IsUnderWater)
            {
                // The golf-ball achievement unlocks when the camera is under water, within
                // sqrt(200) (about 14.1 units) of the ball, and the ball lies within 30 degrees of
                // the camera's forward.
                Vector3 pos = (GolfBall.transform.position - mouseLook.camTarget.transform.position);

                if (pos.sqrMagnitude <= 200f)
                {
                    if (Vector3.Angle(mouseLook.camTarget.transform.forward, pos) <= 30f)
                    {
                        AchievementsManager.UnlockAchievement(AchievementType.GolfBall);
                    }
                }
            }
        }
    }


    // gets called each frame
    private void Update()
    {
        // Refreshed before the pause check so the bar keeps its value while paused.
        DuckCooldown.fillAmount = spawnCounter / nextSpawnTime;

        if (pauseManager.IsPaused)
            return;

        // cinematic camera
        if(duckSelectionMode && Time.time - duckSelectionStartedAt > mouseLook.IdleTimeToAutoCamera && settings.cinematicCamera)
        {
            // After the idle time in selection mode, with the cinematic setting on, selection ends
            // and the auto camera takes over.
            EndDuckSelection();
            mouseLook.AutoCameraEnabled = true;
        }
        
        SpawnUpdate();

        // The camera follows only in the duck view, and not while picking in selection mode unless
        // POV mode is on; an empty Ducks list skips it.
        if (!OnSunChair) //normal
        {
            if (!duckSelectionMode || duckPOVmode)
            {
                if (Ducks.Count > 0)
                    CameraUpdate();
            }
        }

        CheckInput();

        CheckObjectsInCamera();
    }

    /// <summary>
    /// A visible cursor is unlocked; a hidden one is locked to the window.
    /// </summary>
    private void ShowCursor(bool show = true)
    {
        Cursor.visible = show;
        Cursor.lockState = show ? CursorLockMode.None : CursorLockMode.Locked;
    }

    /// <summary>
    /// Only copies the spawn counter into the save object; Save(int) is the overload that writes to
    /// a slot.
    /// </summary>
    public void Save()
    {
        NeedToSave = false;
        Saves.instance.GetSave().spawnCounter = spawnCounter;
    }

    /// <summary>
    /// Writes the running game to the slot that a save slot of the pause menu hands over.
    /// </summary>
    public void Save(int saveSlot)
    {
        Save();
        Saves.instance.GetSave().Save(saveSlot);
    }

    public void SetTurboPosterStatus(bool status)
    {
        turboPoster.SetActive(status);
    }

    public Hotspot GetHotspotFromID(int hotspotID)
    {
        return hotspots[hotspotID];
    }

    /// <summary>
    /// unlock activates the duck's UI entry, applies its stored name and records it as found,
    /// saving only when it is new; addToList adds it to Ducks and refreshes the counter. The
    /// manager and ID are set in every case.
    /// </summary>
    public void AddDuck(DuckManager duckManager, string duckID, bool unlock = true, bool addToList = true)
    {
        if (unlock)
        {
            DuckUI ducUi = DuckUIManager.instance.GetUI(duckID);
            if (ducUi)
            {
                ducUi.Activate();
            }
        }

        duckManager.GeneralManager = this;
        duckManager.duckID = duckID;
        if (unlock)
        {
            DuckNames temp = DuckUIManager.instance.GetDuckName(duckID);
            if (temp != null)
            {
                duckManager.NameChanged(temp.duckID, temp.duckName);
            }

            if (!Saves.instance.GetDucks().ducksFound.Contains(duckID))
            {
                Saves.instance.GetDucks().ducksFound.Add(duckID);
                Saves.instance.GetDucks().Save();
            }
        }

        if (addToList)
        {
            Ducks.Add(duckManager.gameObject);
            // With no duck left to select, the one that comes in is the current duck.
            if (CurrentDuck == -1)
                CurrentDuck = Ducks.Count - 1;
            ducksCounterTxt.text = Ducks.Count.ToString();
        }
    }

    public void OnDuckSpawnsOnClient(GameObject newDuck)
    {
        // A duck already in the list isn't added twice; neither ducksCounterTxt nor CurrentDuck is
        // updated here.
        if (!Ducks.Contains(newDuck))
            Ducks.Add(newDuck);
    }

    public DuckManager GetDuck(int duckIndex)
    {
        return Ducks[duckIndex].GetComponent<DuckManager>();
    }

    public int GetDuckIndex(GameObject duck)
    {
        return Ducks.IndexOf(duck);
    }

    public GameObject SelectRandomDuck()
    {
        // Returns to the duck view first; the random index runs from 0 to Count - 1.
        if (currentHotspotIndex != 0)
            SwitchSunChair(0);

        int index = UnityEngine.Random.Range(0, Ducks.Count);
        ChangeDuck(index);

        return Ducks[index];
    }

    public void SwitchOnDucks()
    {
        SwitchSunChair(0);
    }

    public bool CanPause(out int newHotspot)
    {
        // -1 means no redirect. Pausing is refused only on a hotspot excluded from the auto
        // camera, whose HotspotToGoOnEsc names where to go instead.
        newHotspot = -1;

        if (!OnSunChair)
            return true;

        if (hotspots[currentHotspotIndex].ExcludeFromAutoCamera)
        {
            newHotspot = hotspots[currentHotspotIndex].HotspotToGoOnEsc;
            return false;
        }

        return true;
    }

    public void DisableHotspot(HotspotIdentifier hotspot)
    {
        // Moving the collider to the Default layer takes it out of interactableMasks, so selection
        // clicks no longer hit it; IsClickable is cleared as well.
        hotspot.gameObject.layer = LayerMask.NameToLayer("Default");
        hotspots[hotspot.GetHotspotID()].IsClickable = false;
    }

    public void EnableHotspot(HotspotIdentifier hotspot)
    {
        // Reverses DisableHotspot: the collider returns to the Hotspots layer and the hotspot is
        // clickable again.
        hotspot.gameObject.layer = LayerMask.NameToLayer("Hotspots");
        hotspots[hotspot.GetHotspotID()].IsClickable = true;
    }
}
