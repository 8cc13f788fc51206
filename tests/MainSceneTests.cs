/*
 * Drives the pool scene's GeneralManager through whole play sessions. Each test builds the scene
 * with PoolScene and puts save data, sets or Steam state in place before the first frame whenever
 * Start must see them. It then advances frames with EngineHost and input helpers and checks ducks,
 * save fields, the book UI and achievements. The static helpers read state through fixed child
 * indices, so BookEntry's child order and the duck layout must stay as built. Timed spawning is
 * the shared clock: the first spawn comes at 120 seconds, each later one 10 seconds further out,
 * and NextSpawn steps to each without fixed times.
 */
using System.Collections.Generic;
using System.Linq;
using Steamworks;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.Events;
using UnityEngine.UI;
using Xunit;

public class MainSceneTests : EngineTest
{
    static SaveFile Save(PoolScene s) => s.Saves.GetSave();
    /// <summary>
    /// Child 1 of a book entry is its found graphic, since BookEntry lays out Locked, Found and
    /// Name in that order, so this is true once the entry shows the duck as found.
    /// </summary>
    static bool Found(string id) => DuckUIManager.instance.GetUI(id).transform.GetChild(1).gameObject.activeSelf;
    /// <summary>
    /// The duck's first child holds the AudioSource whose playing state counts as a quack.
    /// </summary>
    static bool Quacking(GameObject duck) => duck.transform.GetChild(0).GetComponent<AudioSource>().isPlaying;
    static GeneralManager G => GeneralManager.Instance;

    /// <summary>
    /// With step false the scene exists but no frame has run, so a test can change save data, sets
    /// or Steam state before Start reads them; the default runs one frame, so Start has already
    /// happened.
    /// </summary>
    static PoolScene Scene(bool step = true)
    {
        PoolScene s = PoolScene.Build();
        if (step) EngineHost.Step();
        return s;
    }

    // A set asset whose common ducks are prefabs in the Addressables catalog.
    static DuckSet MakeSet(PoolScene s, string setId, params string[] ids)
    {
        var set = ScriptableObject.CreateInstance<DuckSet>();
        var entries = new List<DuckEntry>();
        foreach (string id in ids)
        {
            // Each prefab sits under the Prefabs holder and is registered under its own id, and
            // the entry's AssetReference uses that same id as key, so loading the reference finds
            // the prefab.
            GameObject prefab = PoolScene.Duck(id, typeof(DuckManager), s.Prefabs.transform, set);
            Addressables.RegisterAsset(id, prefab);
            entries.Add(new DuckEntry { duckID = id, duckRef = new AssetReference(id) });
        }
        // Rare and super rare lists are empty, so every duck of the set is common when the pool is
        // built.
        return PoolScene.Set(set, "setID", setId, "commonDucks", entries, "rareDucks", new List<DuckEntry>(), "superRareDucks", new List<DuckEntry>());
    }

    static void BookEntry(string id)
    {
        GameObject e = PoolScene.Node(id, DuckUIManager.instance.transform, typeof(DuckUI));
        PoolScene.Set(e.GetComponent<DuckUI>(), "duckID", id, "lockedGraphic", PoolScene.Node("Locked", e.transform),
            "foundGraphic", PoolScene.Node("Found", e.transform), "nameText", PoolScene.Node("Name", e.transform, typeof(Text)).GetComponent<Text>());
        // The found graphic starts hidden, so Found reports false until the duck is unlocked.
        e.transform.GetChild(1).gameObject.SetActive(false);
    }

    // Runs until the next timed spawn has come in.
    static void NextSpawn()
    {
        // Polls in 0.1 second steps, at most 6000 of them (600 seconds), until the duck count
        // changes; the bound ends the loop if nothing spawns, and the final Step runs one more
        // frame before the caller asserts.
        int n = G.Ducks.Count;
        for (int i = 0; i < 6000 && G.Ducks.Count == n; i++) EngineHost.Step(0.1f);
        EngineHost.Step();
    }

    [Fact]
    public void StartBuildsPoolByRarityRestoresNameTimerAndAchievements()
    {
        // No frame has run yet: the extra set, the saved name, a spawn counter of 30 and the Steam
        // flag must all be in place when Start runs.
        PoolScene s = Scene(false);
        SetsManager.instance.AddSet(MakeSet(s, "ExtraSet", "X1"));
        s.Saves.GetDucks().SetDuckName("Duck1Base", "Bob");
        s.Saves.GetDucks().Save();
        Save(s).spawnCounter = 30f;
        // The key is this prefix followed by the enum's integer value; the asserts below show
        // Start reads it back as unlocked.
        SteamUserStats.SetAchievement("NEW_ACHIEVEMENT_1_" + (int)AchievementType.OpenSea);
        EngineHost.Step();

        var pool = (Dictionary<string, AssetReference>)EngineHost.Get(s.General, "ducksToSpawn");
        // X1 from the added set sits after the base set's first two ducks and before its last two,
        // so the pool follows rarity across sets rather than set by set.
        Assert.Equal(new[] { "Duck2Classic", "Duck3Pirate", "X1", "Duck22Psichedelic", "Duck26BW" }, pool.Keys);
        Assert.Equal(5, Save(s).maxDucks);
        Assert.True(Found("Duck1Base"));
        Assert.Equal("Bob", s.BaseDuck.CustomName);
        // Fill is counter over interval: 30 / 120 = 0.25, with 120 seconds as the first spawn
        // time.
        Assert.Equal(0.25f, s.Cooldown.fillAmount, 3);
        Assert.Equal(120f, Save(s).nextSpawnTime);
        Assert.True(AchievementsManager.IsDone(AchievementType.OpenSea));
        Assert.False(AchievementsManager.IsDone(AchievementType.GolfBall));
    }

    [Fact]
    public void TimedSpawnsGrowByTenCountBaseDucksThenFallBackToAllDucks()
    {
        PoolScene s = Scene();
        // After 60 of 120 seconds the cooldown is half filled; 60.5 more seconds pass the 120
        // second mark, so exactly one duck has spawned.
        EngineHost.Run(60f);
        Assert.Equal(0.5f, s.Cooldown.fillAmount, 2);
        EngineHost.Run(60.5f);
        Assert.Equal(2, G.Ducks.Count);
        Assert.Equal("2", s.Counter.text);
        var duck = G.Ducks[1].GetComponent<DuckManager>();
        // Instantiate appends (Clone) to the prefab name, and the new duck appears at (0, 0, 5).
        Assert.Equal(duck.duckID + "(Clone)", duck.name);
        Assert.True((new Vector3(0f, 0f, 5f) - duck.transform.position).magnitude < 0.01f);
        // The save lists only spawned ducks, never the base duck at index 0, and the duck is
        // marked found both in the ducks file and in the book.
        Assert.Equal(new[] { duck.duckID }, Save(s).inSceneDucks);
        Assert.Contains(duck.duckID, s.Saves.GetDucks().ducksFound);
        Assert.True(Found(duck.duckID));
        // Each spawn pushes the next 10 seconds later: 120, 130, 140, up to 170 after the fifth
        // spawn.
        Assert.Equal(130f, Save(s).nextSpawnTime);
        Assert.False(AchievementsManager.IsDone(AchievementType.Collected_3));

        // The second spawn makes three collected ducks with the base duck, which unlocks
        // Collected_3.
        NextSpawn();
        Assert.True(AchievementsManager.IsDone(AchievementType.Collected_3));
        Assert.Equal(140f, Save(s).nextSpawnTime);
        NextSpawn();
        Assert.False(AchievementsManager.IsDone(AchievementType.Collected_All));
        // The fourth spawn completes base plus four pool ducks; four distinct saved ids show no
        // pool duck was drawn twice while fresh ones remained.
        NextSpawn();
        Assert.True(AchievementsManager.IsDone(AchievementType.Collected_All));
        Assert.Equal(4, Save(s).inSceneDucks.Distinct().Count());
        NextSpawn(); // the fresh pool is empty now
        // With no fresh duck left the spawn still succeeds by repeating one: six ducks and five
        // saved ids.
        Assert.Equal(6, G.Ducks.Count);
        Assert.Equal(5, Save(s).inSceneDucks.Count);
        Assert.Equal(170f, Save(s).nextSpawnTime);
        Assert.DoesNotContain(Log, l => l.Contains("Impossibile"));
    }

    [Fact]
    public void LoadRespawnsSavedDucksApartReAddsSeasonalSetAndCapsInterval()
    {
        // The seasonal set is registered with the sets manager but not added, only Season1 is
        // marked found, and the loading flag makes Start respawn the saved ducks.
        PoolScene s = Scene(false);
        DuckSet seasonal = MakeSet(s, "SeasonalSet", "Season1", "Season2");
        ((List<DuckSet>)EngineHost.Get(SetsManager.instance, "duckSets")).Add(seasonal);
        s.Saves.GetDucks().ducksFound.Add("Season1");
        s.Saves.GetDucks().Save();
        SaveFile save = Save(s);
        save.inSceneDucks = new List<string> { "Duck3Pirate", "Season1" };
        save.nextSpawnTime = 510f;
        save.spawnAccumulator = 390f;
        // Counter 500 of interval 510 fixes the cooldown fill at 500 / 510 while the saved ducks
        // come back.
        save.spawnCounter = 500f;
        save.isLoading = true;
        EngineHost.Step();

        Assert.Contains(seasonal, SetsManager.instance.GetAddedSets());
        Assert.Contains("SeasonalSet", save.sets);
        var pool = (Dictionary<string, AssetReference>)EngineHost.Get(G, "ducksToSpawn");
        Assert.True(pool.ContainsKey("Season1") && !pool.ContainsKey("Season2")); // only found seasonal ducks
        // Saved ducks return one at a time in saved order: none by 0.9 s, Duck3Pirate by 1.1 s,
        // Season1 by 2.0 s.
        EngineHost.Run(0.9f);
        Assert.Single(G.Ducks);
        EngineHost.Run(0.2f);
        Assert.Equal("Duck3Pirate", G.Ducks[1].GetComponent<DuckManager>().duckID);
        Assert.Equal(500f / 510f, s.Cooldown.fillAmount, 4); // the timer stood still while respawning
        EngineHost.Run(0.9f);
        Assert.Equal("Season1", G.Ducks[2].GetComponent<DuckManager>().duckID);
        // Respawning keeps the saved list at its two ids instead of appending them again.
        Assert.Equal(2, save.inSceneDucks.Count);
        Assert.Equal(2, AchievementsManager.Collected_3.Value); // the seasonal duck does not count

        // The spawn at 510 sets the next time to 520 and the following one keeps it at 520, so the
        // interval stops growing there; base, two respawned and two new ducks make five.
        NextSpawn();
        Assert.Equal(520f, save.nextSpawnTime);
        NextSpawn();
        Assert.Equal(520f, save.nextSpawnTime);
        Assert.Equal(5, G.Ducks.Count);
    }

    [Fact]
    public void SeasonEventWithNoContainedDucksLoadsARepeatedDuckTwiceAndSpawns()
    {
        // The seasonal set is empty and the event is on, so no contained ducks exist; the repeated
        // saved id checks that each duplicate is respawned.
        PoolScene s = Scene(false);
        ((List<DuckSet>)EngineHost.Get(SetsManager.instance, "duckSets")).Add(MakeSet(s, "SeasonalSet"));
        EngineHost.Set(s.General, "seasonEvent", true);
        SaveFile save = Save(s);
        save.inSceneDucks = new List<string> { "Duck3Pirate", "Duck3Pirate" };
        save.nextSpawnTime = 120f;
        save.isLoading = true;
        EngineHost.Run(2f);
        Assert.Equal(new[] { "Duck1Base", "Duck3Pirate", "Duck3Pirate" }, G.Ducks.Select(d => d.GetComponent<DuckManager>().duckID));
        // Timed spawning still runs after such a load.
        NextSpawn();
        Assert.Equal(4, G.Ducks.Count);
    }

    [Fact]
    public void SeasonEventSpawnsContainedDucksAndAClickOpensOne()
    {
        PoolScene s = Scene(false);
        // The scene with the event on: the manager is loaded again with the event fields wired before its Awake.
        s.GeneralObject.SetActive(false);
        // The source was deactivated first, so this copy is inactive and its Awake waits until the
        // fields below are set; the rename drops the (Clone) suffix.
        GameObject general = Object.Instantiate(s.GeneralObject);
        general.name = "GeneralManager";
        Object.Destroy(s.GeneralObject);
        var holder = PoolScene.Node("Holder");
        // Read from the original manager, whose destruction waits until the frame ends; the season
        // ducks go under this parent inactive.
        var parent = (Transform)EngineHost.Get(s.General, "seasonDucksParent");
        DuckSet set = MakeSet(s, "SeasonalSet");
        var season = new List<DuckManager>();
        for (int i = 0; i < 3; i++)
        {
            GameObject d = PoolScene.Duck("Season" + i, typeof(DuckManager), holder.transform, set);
            GameObject box = PoolScene.Node("Container", d.transform);
            // Each duck gets a child on the Season_Container layer as its seasonContainer, plus a
            // book entry so Found can be checked.
            box.layer = LayerMask.NameToLayer("Season_Container");
            season.Add(PoolScene.Set(d.GetComponent<DuckManager>(), "seasonContainer", box));
            d.SetActive(false);
            d.transform.SetParent(parent);
            BookEntry(d.name);
        }
        GameObject fx = PoolScene.Node("OpenFX", null, typeof(ParticleSystem), typeof(AudioSource));
        fx.GetComponent<AudioSource>().clip = PoolScene.Clip("Open");
        fx.SetActive(true);
        // Activating the copy only after setting the event flag and the open effect makes its
        // Awake see both.
        PoolScene.Set(general.GetComponent<GeneralManager>(), "seasonEvent", true, "seasonOpenContainerFX", fx.GetComponent<ParticleSystem>());
        general.SetActive(true);
        EngineHost.Step();

        // Both sides are sorted by name, so only membership is compared.
        Assert.Equal(season.OrderBy(d => d.name), ((List<DuckManager>)EngineHost.Get(G, "seasonDucks")).OrderBy(d => d.name));
        // Up to 12 timed spawns, stopping once every season duck is active.
        for (int i = 0; i < 12 && season.Any(d => !d.gameObject.activeSelf); i++) NextSpawn();
        Assert.All(season, d => Assert.True(G.Ducks.Contains(d.gameObject) && d.IsInSeasonContainer && d.transform.parent == null));
        Assert.True(G.Ducks.Count > 4);
        Assert.Contains("Season0", Save(s).inSceneDucks);
        Assert.False(Found("Season0"));
        // The three season ducks stay out of the collection count, so it equals all ducks minus
        // three.
        Assert.Equal(G.Ducks.Count - 3, AchievementsManager.Collected_3.Value); // base duck + regular spawns

        DuckManager picked = season[1];
        Click(1);
        Transform cam = s.Camera.transform;
        // The duck is 3 units ahead of the camera and the mouse at screen centre, so the click's
        // ray reaches its container.
        picked.transform.position = cam.position + cam.forward * 3f;
        Input.SetMousePosition(new Vector3(Screen.width / 2f, Screen.height / 2f, 0f));
        int count = G.Ducks.Count;
        Click();
        Assert.False(picked.IsInSeasonContainer);
        Assert.True(Found(picked.duckID));
        Assert.Contains(picked.duckID, s.Saves.GetDucks().ducksFound);
        Assert.Equal(picked.gameObject, G.GetCurrentDuck());
        // Opening moves the duck out of its container and makes it current without spawning
        // another; the effect plays at the duck with one of four pitches.
        Assert.Equal(count, G.Ducks.Count);
        Assert.True(fx.GetComponent<ParticleSystem>().isPlaying && fx.GetComponent<AudioSource>().isPlaying);
        Assert.Equal(picked.transform.position, fx.transform.position);
        Assert.Contains(fx.GetComponent<AudioSource>().pitch, new[] { 0.5f, 0.75f, 1.25f, 1.5f });
    }

    [Fact]
    public void HotspotsCycleSkippingExcludedApplyLimitsAndCanBeDisabled()
    {
        PoolScene s = Scene();
        var events = new List<string>();
        for (int i = 0; i < 2; i++)
        {
            // A per-pass copy, because a lambda capturing the loop variable i would see its final
            // value.
            int n = i;
            (s.Hotspots[i].OnEnter = new UnityEvent()).AddListener(() => events.Add("enter" + n));
            (s.Hotspots[i].OnExit = new UnityEvent()).AddListener(() => events.Add("exit" + n));
        }
        // Hotspot 1 carries its own look limits, and hotspot 2 is excluded so E skips it.
        PoolScene.Set(s.Hotspots[1], "minimumY", -20f, "maximumY", 15f, "minimumX", -40f, "maximumX", 40f, "zoomMin", 5f, "zoomMax", 30f);
        s.Hotspots[2].ExcludeFromAutoCamera = true;
        var look = s.Rig.GetComponent<SmoothMouseLook>();

        Press(KeyCode.E);
        Assert.Equal(new[] { "exit0", "enter1" }, events);
        // Switching moves the rig to hotspot 1 and copies its six limits onto SmoothMouseLook.
        Assert.Equal(new Vector3(10f, 3f, -8f), s.Rig.transform.position);
        Assert.Equal(new[] { -20f, 15f, -40f, 40f, 5f, 30f }, new[] { look.minimumY, look.maximumY, look.minimumX, look.maximumX, look.zoomMin, look.zoomMax });
        // The second E skips excluded hotspot 2 and wraps to 0, which restores a zoomMax of 80.
        Press(KeyCode.E);
        Assert.Equal(new[] { "exit0", "enter1", "exit1", "enter0" }, events);
        Assert.Equal(0, EngineHost.Get(G, "currentHotspotIndex"));
        Assert.Equal(80f, look.zoomMax);
        // After one frame the rig sits on the base duck.
        EngineHost.Step();
        Assert.True((s.BaseDuck.transform.position - s.Rig.transform.position).magnitude < 0.001f);

        GameObject spot = PoolScene.Node("RadioSpot", null, typeof(BoxCollider), typeof(HotspotIdentifier));
        spot.tag = "hotspot";
        spot.layer = LayerMask.NameToLayer("Hotspots");
        // A collider tagged hotspot on the Hotspots layer, tied to hotspot 1 and placed under the
        // screen-centre mouse.
        HotspotIdentifier id = PoolScene.Set(spot.GetComponent<HotspotIdentifier>(), "hotspotID", 1);
        spot.transform.position = s.Camera.transform.position + s.Camera.transform.forward * 3f;
        spot.SetActive(true);
        Input.SetMousePosition(new Vector3(Screen.width / 2f, Screen.height / 2f, 0f));
        // While disabled, clicking it leaves the current hotspot at 0 and hotspot 1 not clickable.
        G.DisableHotspot(id);
        Click(1);
        Click();
        Assert.False(s.Hotspots[1].IsClickable);
        Assert.Equal(0, EngineHost.Get(G, "currentHotspotIndex"));
        G.EnableHotspot(id); // a click then switches to it, as in PlayerTests
        Assert.True(s.Hotspots[1].IsClickable && spot.layer == LayerMask.NameToLayer("Hotspots"));
    }

    [Fact]
    public void DuckKeysSelectQuackMuteAndStopSpawning()
    {
        PoolScene s = Scene();
        // 121 seconds give one timed duck; the alien duck makes three, and the timed duck is made
        // unselectable.
        EngineHost.Run(121f);
        G.SpawnAlienDuck();
        G.Ducks[1].GetComponent<DuckManager>().CantBeSelected = true;

        // Tab skips the unselectable duck at 1 and lands on 2; a click quacks only the current
        // duck, and the next Tab wraps to 0.
        Press(KeyCode.Tab);
        Assert.Equal(2, G.CurrentDuck);
        Click();
        Assert.True(Quacking(G.Ducks[2]));
        Assert.False(Quacking(G.Ducks[0]));
        Press(KeyCode.Tab);
        Assert.Equal(0, G.CurrentDuck);
        EngineHost.Run(0.3f);
        // Space quacks the current duck, here the base duck.
        Press(KeyCode.Space);
        Assert.True(Quacking(G.Ducks[0]));

        // M mutes every music source; a second M unmutes them.
        Press(KeyCode.M);
        Assert.All(s.Music, m => Assert.True(m.mute));
        Press(KeyCode.M);
        Assert.All(s.Music, m => Assert.False(m.mute));

        // Y stops spawning and hides the cooldown bar's parent; the fill is read after one more
        // frame.
        Press(KeyCode.Y);
        EngineHost.Step();
        float fill = s.Cooldown.fillAmount;
        Assert.True(G.SpawnStop);
        Assert.False(s.Cooldown.transform.parent.gameObject.activeSelf);
        // 200 seconds in 0.1 second steps change neither the fill nor the duck count while
        // stopped.
        EngineHost.Run(200f, 0.1f);
        Assert.Equal(fill, s.Cooldown.fillAmount);
        Assert.Equal(3, G.Ducks.Count);
        // Y again shows the bar, and the counter moves on from where it stood.
        Press(KeyCode.Y);
        Assert.True(s.Cooldown.transform.parent.gameObject.activeSelf);
        EngineHost.Run(10f);
        Assert.True(s.Cooldown.fillAmount > fill);
    }
}
