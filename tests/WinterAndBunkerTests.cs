/*
 * Builds small scenes of winter and bunker objects by hand on the pool scene, then drives them by
 * clicks, scroll input, ducks placed into triggers and the passing of time, and checks animator
 * flags, volumes, logs, saves and achievements. Objects made with R are collected in roots and
 * stay inactive, and the fields are filled through S, until Go turns them all on at once. Gate
 * builds the ice pool, turnstile and duck counter that the turnstile, cable car and snowplough
 * tests share. D adds ducks through GeneralManager. ClickOn and Type feed the keypad and the
 * clickable objects.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Localization;
using UnityEngine.UI;
using Xunit;
using static UnityEngine.EngineHost;
using static PoolScene;
using static AchievementsManager;
using A = AchievementType;
using static Xunit.Assert;

// Winter stage, bunker, inventory, clickables, wired on the pool scene.
public class WinterAndBunkerTests : EngineTest
{
    /// <summary>
    /// Short aliases for the component types listed when nodes are built.
    /// </summary>
    static readonly Type Box = typeof(BoxCollider), An = typeof(Animator), Au = typeof(AudioSource);
    /// <summary>
    /// Filled by R and emptied by Go, so only objects made since the last Go are switched on.
    /// </summary>
    readonly List<GameObject> roots = new();
    /// <summary>
    /// Per-test state: s is set at the start of each fact, and the rest only by the facts that use
    /// them.
    /// </summary>
    PoolScene s; TurnStile ts; IcePool ice; CountDucksTrigger count; KeyButtonObj key;

    // Roots stay inactive until Go.
    T R<T>(Vector3 at, params Type[] t) where T : Component
    {
        // The node is named after T and has no parent. With<T> adds T to the extra component
        // types.
        GameObject g = Node(typeof(T).Name, null, With<T>(t));
        g.transform.position = at; roots.Add(g);
        return g.GetComponent<T>();
    }
    static bool On(Component c) => c.gameObject.activeSelf;
    static T K<T>(Component p, params Type[] t) where T : Component => Node(typeof(T).Name, p.transform, With<T>(t)).GetComponent<T>();
    /// <summary>
    /// Every GameObject already carries a Transform, so T is appended to the list only for other
    /// component types.
    /// </summary>
    static Type[] With<T>(Type[] t) => typeof(T) == typeof(Transform) ? t : t.Append(typeof(T)).ToArray();
    static T S<T>(T t, params object[] kv) => Set(t, kv);
    static T C<T>(Component c) => c.GetComponent<T>();
    /// <summary>
    /// The argument order is x, then z, then height y, which defaults to 50. V(0, 40) is therefore
    /// (0, 50, 40), and all these objects share one height.
    /// </summary>
    static Vector3 V(float x, float z = 0, float y = 50) => new Vector3(x, y, z);
    static AudioClip[] Clips(int n) => Enumerable.Range(0, n).Select(i => Clip("c" + i)).ToArray();
    static AudioSource Src(float v = 1) => S(new GameObject().AddComponent<AudioSource>(), "m_Volume", v);
    /// <summary>
    /// The box is always 10 tall. A zero z gives a square footprint, so Trig(ice, 20) makes a 20 by
    /// 20 trigger and Trig(home, 10, 2) makes a 10 by 2 one.
    /// </summary>
    static BoxCollider Trig(Component c, float x, float z = 0) => S(C<BoxCollider>(c), "size", new Vector3(x, 10, z > 0 ? z : x), "isTrigger", true);
    static void Tick() => Run(0.05f);
    void Go()
    {
        // Activation happens in the order of creation, followed by one Step so that start-up code
        // has run before any assertion.
        foreach (GameObject g in roots) g.SetActive(true);
        roots.Clear(); Step();
    }
    // D: a duck added as GeneralManager adds a spawned one.
    GameObject Dk(string id, Component p = null) => Duck(id, typeof(DuckManager), p?.transform, s.BaseSet);
    DuckManager D(string id, Vector3 at)
    {
        // The duck is built inactive from its id, with no parent.
        var d = C<DuckManager>(Dk(id).transform);
        // These are set before SetActive so that the duck starts at `at` with the flag already on.
        // Only then is it handed to AddDuck.
        d.NoRandForceOnStart = true; d.transform.position = at; d.gameObject.SetActive(true);
        s.General.AddDuck(d, id);
        return d;
    }
    // The player clicks c: it is put under the mouse for the click.
    static void ClickOn(Component c)
    {
        // Click runs while c sits two units ahead of the main camera along its forward axis. The
        // old position is restored at once, so later position checks see the original place.
        Transform cam = Camera.main.transform, t = c.transform;
        Vector3 p = t.position;
        t.position = cam.position + cam.forward * 2; Click(); t.position = p;
    }
    /// <summary>
    /// The item's ID and the localized name entry both use the same id string.
    /// </summary>
    static Item It(string id) => S(ScriptableObject.CreateInstance<Item>(), "ID", id, "itemName", new LocalizedString("I", id));
    static IEnumerable<Item> Held() => InventoryManager.Instance.GetInventory();
    bool Has(GameObject g) => s.General.Ducks.Contains(g);
    bool Barrier() => C<Animator>(ts).GetBool("BarrierOpen");

    /// <summary>
    /// The turnstile's children are indexed by creation order: 0 is the barrier, 1 is the push
    /// trigger (inactive) and 2 is the duck counter. Later checks use GetChild(1).
    /// </summary>
    void Gate()
    {
        ice = R<IcePool>(V(0), Box);
        ts = S(R<TurnStile>(V(30), An), "icePool", ice);
        K<Transform>(ts); K<Transform>(ts).gameObject.SetActive(false); // barrier, push trigger
        count = K<CountDucksTrigger>(ts, Box);
        // The ice pool trigger is 20 by 20 around x = 0. The counter trigger is 2 by 2 at the
        // turnstile, x = 30.
        Trig(ice, 20); Trig(count, 2);
        count.gameObject.SetActive(false);
    }

    [Fact]
    public void IcePoolCountsDucksTurnstileOpensForThemAndClosesAfterThree()
    {
        s = Pool(); Gate(); Go();
        int opened = 0, closed = 0;
        ts.OnTurnstileOpen += () => opened++;
        ts.OnTurnstileClose += () => closed++;
        ts.Open();
        // The barrier animator is already open, but OnTurnstileOpen has not fired.
        True(Barrier() && opened == 0); // no duck in the ice pool yet: it retries
        DuckManager d = D("DuckIce", V(0));
        Run(10.1f);
        True(opened == 1 && ice.NumDucksInIcePool == 1 && d.ForceStayUp && IsDone(A.IcePool));
        var through = new List<DuckManager>();
        // The Tick in the loop header runs after each duck is added. So each pass checks that
        // nothing has closed before adding the next duck at the counter, and the tick after the
        // third duck lets the close happen.
        for (int i = 0; i < 3; i++, Tick()) { Equal(0, closed); through.Add(D("G" + i, V(30))); }
        Equal(1, closed);
        All(through, x => True(x.NoAction && count.DuckIsOut(x)));
        False(Barrier() || On(ts.transform.GetChild(1)));
        // z = 80 is outside the 20-wide ice trigger, so the count drops back to zero.
        d.transform.position = V(0, 0, 80); Tick();
        Equal(0, ice.NumDucksInIcePool);
    }

    [Fact]
    public void CableCarLeavesOnTimeOrFullAndBringsARescuedDuckBack()
    {
        s = Pool(); Gate();
        UnityEngine.SceneManagement.SceneManager.SetActiveSceneName("dlc2Env");
        Cablecar cc = R<Cablecar>(default);
        CableCarCabin cabin = R<CableCarCabin>(V(60), Box);
        Animator doors = K<Animator>(cc), move = K<Animator>(cc);
        K<Transform>(cabin); // the wait point
        GameObject dog = Dk("DuckWinter3Dog", cabin);
        BoxCollider trigger = Trig(cabin, 4);
        // The assignment inside the call disables the cabin trigger and passes false, so the dog
        // starts inactive as well.
        dog.SetActive(trigger.enabled = false);
        S(cabin, "turnStile", ts, "ducksCounter", count, "cabinTrigger", trigger, "cablecar", cc);
        S(cc, "turnStile", ts, "cablecarCabin", cabin, "AnimDoors", doors, "CableCarAnimator", move,
            "cableCarSource", Src(), "cableCarDoorsSource", Src(), "DoorsSounds", Clips(6));
        // After the long wait the cable car has been sent toward the ice pool once and no other
        // move trigger is set.
        Go(); Run(180.5f, 0.1f);
        Equal(new[] { "GoToIcePool" }, move.triggersSet);
        cc.OpenDoor();
        True(doors.GetBool("DoorOpen") && cabin.IsWaiting && Barrier());
        Run(121, 0.1f); // none came: leaves empty on time
        False(cabin.IsWaiting || Barrier() || IsDone(A.Funicular));

        DuckManager lost = D("DuckLost", V(2000)); // drifted out to sea: the cabin rescues it (PlayerTests)
        cc.OpenDoorDown(); Run(3.1f);
        cc.CloseDoorDown(); Run(120.5f, 0.1f);
        cc.OnGoToIcePool();
        // The dog and the rescued duck now belong to GeneralManager's ducks, and the counter
        // expects one duck to close the gate.
        True(Has(lost.gameObject) && Has(dog) && count.NumDucksToCloseGate == 1);

        cc.OpenDoor(); // rescued duck and dog aboard; a third fills it
        // Placed at (60, 50, 1), inside the cabin's 4-wide trigger around x = 60. This is the duck
        // that fills the cabin.
        DuckManager third = D("DuckThird", V(60, 1));
        Run(1.2f);
        True(!cabin.IsWaiting && third.transform.parent == cabin.transform && IsDone(A.Funicular));
        // Every move trigger in order: the empty trip, the rescue round with its descent, and the
        // full trip.
        Equal(new[] { "GoToIcePool", "GoToIndoorPool", "GoDown", "GoToIcePool", "GoToIndoorPool" }, move.triggersSet);
        cc.OpenDoorDown();
        // Opening the lower doors releases the third duck from the cabin, and the counter now
        // expects all three ducks.
        True(third.transform.parent == null && count.NumDucksToCloseGate == 3);
    }

    [Fact]
    public void SnowploughLeavesChasesBacksOffAWallAndReturns()
    {
        s = Pool(); Gate();
        int wall = LayerMask.NameToLayer("SnowWall");
        // Along z: the plough starts at 40, the home trigger is at 50, the route points are at 20
        // and 0, the duck is at -5 and the wall is at -15.
        Rigidbody rb = R<Rigidbody>(V(0, 40), Box, Au, typeof(Snowplow));
        BoxCollider w = R<BoxCollider>(V(0, -15)), home = R<BoxCollider>(V(0, 50));
        Animator shutter = R<Animator>(default);
        K<Animator>(rb);
        rb.drag = 1; home.name = "SnowPlowTrigger"; w.gameObject.layer = wall;
        Trig(home, 10, 2); Trig(w, 30, 1);
        S(C<Snowplow>(rb), "icePool", ice, "turnStile", ts, "shutterAnimator", shutter, "duckCounter", count,
            "POIs", new[] { R<Transform>(V(0, 20)), R<Transform>(V(0)) }, "collisionLayerMask", (LayerMask)(1 << wall),
            "duckLayer", (LayerMask)(1 << LayerMask.NameToLayer("Entity")), "sounds", Clips(4), "RotationSpeed", 5f);
        Go();
        D("DuckIce", V(0, -5)); Tick();
        ts.Open();
        True(shutter.GetBool("openSerranda"));
        Run(5.7f);
        True(rb.velocity.z < -10); // out toward ComebackPoint
        // The bound of 900 steps keeps the loop finite if the plough never turns back.
        for (int i = 0; i < 900 && rb.velocity.z < 5; i++) Step();
        True(rb.velocity.z > 5 && rb.position.z < 10); // chased the duck to the wall, backs off
        Run(6); ts.Close();
        Run(30);
        // Once the turnstile closes and time passes, the plough is deactivated and the shutter
        // flag cleared.
        False(On(rb) || shutter.GetBool("openSerranda"));
    }

    [Fact]
    public void WoodpeckerVisitsThriceThenIcedDuckFalls()
    {
        s = Pool();
        GameObject iced = Dk("DuckWinter1Iced");
        // Added to roots by hand so that Go activates it together with the objects made by R.
        roots.Add(iced);
        DuckManager im = C<DuckManager>(iced.transform);
        Rigidbody rb = C<Rigidbody>(im);
        im.NoAction = true;
        PeckerMove pecker = R<PeckerMove>(V(0, 0, 60), An, Au);
        Woodpecker wp = R<Woodpecker>(default);
        S(pecker, "woodpecker", wp, "startingGlideDuration", 3f, "flyAwayDuration", 2f,
            "endPosition", R<Transform>(V(0, 0, 55)), "awayEndPosition", R<Transform>(V(0, 0, 70)));
        // Equal minimum and maximum fix the spawn delay at 30.
        S(wp, "timeSpawnPecker", new RandomValues<float> { minValue = 30, maxValue = 30 }, "peckerMove", pecker,
            "icedDuck", S(iced.AddComponent<IcedDuck>(), "iceCube", K<SkinnedMeshRenderer>(iced.transform)));
        Go(); Run(54);
        False(On(pecker));
        Run(53);
        True(rb.isKinematic);
        Run(1.5f);
        // All three visits are logged as CompletePecker before the duck is released.
        Equal(3, Log.Count(l => l == "CompletePecker"));
        // Released: the rigidbody is no longer kinematic, NoAction is cleared, and the duck joins
        // GeneralManager with the IceDuck achievement.
        False(rb.isKinematic || im.NoAction);
        True(Has(iced) && IsDone(A.IceDuck));
    }

    [Fact]
    public void FirstClueMakesRadioClickable()
    {
        s = Pool();
        HotspotIdentifier spot = S(R<HotspotIdentifier>(default, Box), "hotspotID", 2);
        S(R<FirstClueRadio>(default), "radioHotspot", spot);
        // Cleared before Go so that clickability can come only from the naming step.
        s.Hotspots[2].IsClickable = false;
        D("Duck22Psichedelic", default);
        Go();
        False(s.Hotspots[2].IsClickable);
        // Editing this duck's name in the book is what enables hotspot 2 and moves the radio's
        // collider onto the Hotspots layer.
        s.Book.GetUI("Duck22Psichedelic").OnNameEdited("LSDina");
        True(s.Hotspots[2].IsClickable && spot.gameObject.layer == LayerMask.NameToLayer("Hotspots"));
    }

    [Fact]
    public void ScrollTunesRadio()
    {
        s = Pool();
        AudioSource[] st = { Src(0), Src(0), Src(0) };
        AudioSource noise = Src(0);
        Transform bar = R<Transform>(default);
        S(R<RadioTuner>(default), "stations", st, "noiseStation", noise, "frequencyBar", bar.gameObject,
            "barStart", R<Transform>(default), "barEnd", R<Transform>(V(10)), "scrollSensitivity", 1f);
        Go();
        Input.SetAxis("Mouse ScrollWheel", -0.5f); Step();
        // The station and the noise split the 0.85 maximum between them. 5/9 and 4/9 add up to 1,
        // so the total stays 0.85 (about 0.472 + 0.378).
        Equal(0.85f * 5 / 9, st[0].volume, 3);
        Equal(0.85f * 4 / 9, noise.volume, 3);
        Input.SetAxis("Mouse ScrollWheel", -1.5f); Step();
        // After a total scroll of 2, station 1 plays at the full 0.85 with no noise. The bar sits
        // at x = 4 on the span from 0 to 10.
        True(st[1].volume == 0.85f && noise.volume == 0);
        Equal(4, bar.position.x, 3);
    }

    [Fact]
    public void KeypadTakesSavedCodeAndBunkerFadesToView4AndBack()
    {
        s = Pool();
        BunkerMgr bunker = R<BunkerMgr>(default);
        KeypadMgr pad = R<KeypadMgr>(default, typeof(MeshRenderer), Au);
        Image black = K<Image>(bunker);
        Transform buttons = K<Transform>(pad);
        black.color = default; black.gameObject.SetActive(false);
        AudioSource amb = Src(0.6f), radio = Src(0.8f);
        AudioSourcesController Fader(AudioSource a) => S(R<AudioSourcesController>(default), "audioSources", new[] { a });
        AudioSourcesController ambient = Fader(amb);
        // The ambient source starts silent and later returns to its stored 0.6, as the end of the
        // bunker visit checks.
        ambient.LoadVolumesOnAwake = ambient.SetZeroVolumesOnAwake = true;
        S(bunker, "blackScreen", black, "generalManager", s.General, "ambient", ambient, "radio", Fader(radio), "poolSFX", R<AudioMixerController>(default));
        key = S(K<KeyButtonObj>(buttons, Box), "keypadMgr", pad);
        TextMesh display = K<TextMesh>(pad);
        AudioClip[] c3 = Clips(3);
        S(pad, "display", display, "bunkerMgr", bunker, "buttonsParent", buttons, "OkSound", c3[0], "WrongSound", c3[1], "ButtonSound", c3[2]);
        pad.KeypadMats = new[] { new Material("Idle"), new Material("Ok"), new Material("Wrong") };
        // Hotspots 3 and 4 are added so that index 4, the bunker view, exists.
        for (int i = 3; i < 5; i++) s.Hotspots.Add(S(new Hotspot(), "position", R<Transform>(V(i * 10))));
        // sfx0 is taken before Go and compared after exiting, to check that the player's setting
        // is restored.
        s.Mixer.SetFloat("SFXVolume", -13.86f); float sfx0 = Sfx(); Go(); // the player's volume
        // A local function may be called before its declaration, so Sfx can already be used on the
        // line above.
        float Sfx() { s.Mixer.GetFloat("SFXVolume", out float v); return v; }
        Func<string> mat = () => C<MeshRenderer>(pad).sharedMaterial.name;
        object View() => Get(s.General, "currentHotspotIndex");
        string code = s.Saves.GetDucks().GetDecryptedCode();
        // A fresh DucksFile loaded from storage must yield the same code.
        var again = new GameObject().AddComponent<DucksFile>(); again.Load();
        Equal(code, again.GetDecryptedCode()); // kept in the collection file
        // Whatever the saved code is, the first four digits typed differ from it, so this entry is
        // always wrong.
        Type(code == "1234" ? "43219" : "12349"); // the 5th press is ignored
        // Only four characters are kept on the display.
        Equal(4, display.text.Length); Run(1.05f);
        True(mat() == "Wrong" && display.text == "" && !pad.IsOpen);
        Run(1.05f);
        Equal("Idle", mat());
        // Disabling and re-enabling the pad happens while the entered code is being checked.
        Type(code); pad.gameObject.SetActive(false); pad.gameObject.SetActive(true); // disabled while checking
        Type("0"); Run(1.05f); // the next press checks the code still there
        // A correct code hides the key, opens the pad and locks hotspot switching with the button.
        True(mat() == "Ok" && pad.IsOpen && !key.gameObject.activeInHierarchy && !s.General.CanSwitchHotSpotWithButton);

        Run(2.1f); // black: view switched
        True(On(black) && black.color.a >= 1 && View().Equals(4));
        Run(6.5f);
        // Inside the bunker the radio is silenced and the SFX mixer is held at -60, while the
        // ambient fades up.
        True(!On(black) && radio.volume == 0 && Sfx() == -60f);
        Equal(0.6f, amb.volume, 3);
        Run(40f); True(View().Equals(4)); // no cinematic camera inside
        bunker.OnBunkerExit(); Run(2.1f);
        True(View().Equals(0) && s.General.CanSwitchHotSpotWithButton);
        Run(6.5f);
        // Leaving runs the fades in reverse and deactivates the bunker.
        True(!On(bunker) && amb.volume == 0);
        Equal(0.8f, radio.volume, 3);
        Equal(sfx0, Sfx(), 3);
    }

    void Type(string text)
    {
        // A single key button serves every digit: its keyCode is rewritten before each click.
        foreach (char c in text) { S(key, "keyCode", c); ClickOn(key); }
    }

    [Fact]
    public void InventoryLoadsAndAClickedCanAddsItsItemOnce()
    {
        s = Build();
        Item a = It("A"), b = It("B"), off = It("Off");
        ((List<Item>)Get(InventoryManager.Instance, "activeItems")).AddRange(new[] { a, b });
        // After Step, only A is loaded from the save. B is active but was never saved, so it is
        // not held.
        s.Saves.GetDucks().inventory.Add("A"); s.Saves.GetDucks().Save(); Step(); // saved earlier
        Equal(new[] { a }, Held());
        InventoryUI inv = R<InventoryUI>(default);
        InventoryItemUI slot = K<InventoryItemUI>(s.Prefabs.transform, typeof(Image));
        Button open = K<Button>(inv);
        Addable canA = R<Addable>(default), add = R<Addable>(default, Box, An);
        GameObject ui = Node("UI"), foundA = Node("A"), foundB = Node("B");
        S(slot, "previewImage", C<Image>(slot)); open.gameObject.SetActive(false);
        Transform spawn = K<Transform>(inv);
        S(inv, "inventorySpawn", spawn, "openButton", open, "inventoryItemPrefab", slot.gameObject);
        var glitch = R<CameraFilterPack_FX_Glitch1>(default);
        AudioSource sfx = S(Src(), "clip", Clips(1)[0]);
        glitch.enabled = false;
        S(add, "itemToAdd", b, "pauseManager", C<PauseManager>(s.General), "inventoryUI", ui, "errorSource", Src(), "errorSound", sfx.clip,
            "glitchFX", glitch, "glitchSFX", sfx, "IsClickable", true);
        CanEvent cans = S(R<CanEvent>(default), "activeCans", new[] { S(canA, "itemToAdd", a), add }, "foundCans",
            new[] { new CanEvent.Cans { RelatedItem = a, Can = foundA }, new CanEvent.Cans { RelatedItem = b, Can = foundB } });
        Go();
        // Item A is already held, so its can stays hidden and its found marker shows, while B's
        // marker stays off. The spawn shows one slot.
        True(On(open) && foundA.activeSelf && !On(canA) && !foundB.activeSelf && spawn.childCount == 1);
        // Slot count is checked later at two, so hiding and showing these must not add slots.
        foreach (Component c in new Component[] { inv, cans }) { c.gameObject.SetActive(false); c.gameObject.SetActive(true); } // hidden and shown again
        ClickOn(add);
        True(C<Animator>(add).GetBool("IsClicked") && !add.IsClickable);
        add.OnAnimationEnd(); // the clip's event
        True(glitch.enabled && sfx.isPlaying && foundB.activeSelf && !On(add));
        // Adding B a second time leaves the inventory unchanged. Off is not among the active
        // items, so it is rejected with a log line.
        foreach (Item i in new[] { b, off }) InventoryManager.Instance.AddItem(i);
        Equal(new[] { a, b }, Held());
        Contains(Log, l => l.Contains("[ID:Off] is currently not active"));
        Equal(2, spawn.childCount);
        Run(1.05f);
        False(glitch.enabled || sfx.isPlaying);
        // After the glitch ends, the game is paused and the inventory UI is shown.
        True(C<PauseManager>(s.General).IsPaused && ui.activeSelf);
        var saved = new GameObject().AddComponent<DucksFile>(); saved.Load();
        // The save written by AddItem holds both IDs in the order they were added.
        Equal(new[] { "A", "B" }, saved.inventory);
    }

    [Fact]
    public void ClickablesAnimateSpawnPushAndPop()
    {
        s = Pool();
        var lever = S(R<AnimatedClickableItem>(default, Box, An), "IsClickable", true);
        var console = R<ConsoleSpawnButton>(default, Box, An, Au);
        var ball = R<ItemImpulse>(default, Box, typeof(Rigidbody));
        var machine = R<PopcornPopper>(V(0, 0, 20));
        var button = R<ClickToActivatePopcorn>(default, Box);
        GameObject duck = Dk("DuckConsole"), corn = Node("Popcorn", s.Prefabs.transform, typeof(Rigidbody));
        S(lever, "animator", C<Animator>(lever));
        S(console, "duckToSpawn", C<DuckManager>(duck.transform), "generalManager", s.General, "IsClickable", true);
        S(ball, "rb", C<Rigidbody>(ball), "speed", 4f, "IsClickable", true);
        button.popcornSpawner = S(machine, "popcornPrefab", corn, "spawnPoint", K<Transform>(machine), "popInterval", 0.5f);
        Go();
        ClickOn(lever);
        // Clicking sets the animator flag and disables the lever's collider.
        True(C<Animator>(lever).GetBool("IsClicked") && !C<BoxCollider>(lever).enabled);
        ClickOn(console);
        True(duck.activeSelf && C<Animator>(console).GetBool("IsClicked"));
        // The console is re-armed so that a second click can be attempted.
        console.IsClickable = C<BoxCollider>(console).enabled = true;
        ClickOn(console);
        // Single checks that the console duck is listed exactly once after two clicks.
        Single(s.General.Ducks, duck);
        ClickOn(ball); Tick();
        Vector3 v = C<Rigidbody>(ball).velocity;
        // The push has the configured speed of 4 and no vertical part.
        True(Math.Abs(v.magnitude - 4) < 1e-3 && v.y == 0);

        Func<Rigidbody[]> pops = () => UnityEngine.Object.FindObjectsOfType<Rigidbody>().Where(r => r.name == "Popcorn(Clone)").ToArray();
        Run(1); Empty(pops());
        ClickOn(button); Run(2);
        // With pops every 0.5, a Run of 2 gives 2 / 0.5 = 4 pops. The range of 3 to 4 allows for a
        // pop landing on the boundary.
        InRange(pops().Length, 3, 4);
        Contains(pops(), r => r.velocity.magnitude > 0.5f);
    }
}
