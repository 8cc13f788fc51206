using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Localization;
using UnityEngine.UI;
using Xunit;

// Winter stage, bunker puzzle, inventory and clickables (JOBS 56-66), built on the pool scene as those scenes wire them.
public class WinterAndBunkerTests : EngineTest
{
    readonly List<GameObject> roots = new List<GameObject>();
    PoolScene s;
    TurnStile ts;
    IcePool ice;
    CountDucksTrigger count;
    KeyButtonObj key;
    KeypadMgr pad;
    BunkerMgr bunker;

    GameObject R(string name, Vector3 at, params Type[] t)
    {
        GameObject g = PoolScene.Node(name, null, t);
        g.transform.position = at;
        roots.Add(g);
        return g;
    }
    static GameObject K(string name, GameObject parent, params Type[] t) => PoolScene.Node(name, parent.transform, t);
    static T S<T>(T t, params object[] kv) => PoolScene.Set(t, kv);
    static T C<T>(GameObject g) => g.GetComponent<T>();
    static AudioSource Src(float v = 1f) { var a = new GameObject("Src").AddComponent<AudioSource>(); a.volume = v; return a; }
    static BoxCollider Trig(GameObject g, float x, float y = 4f, float z = 0f)
    {
        var b = S(C<BoxCollider>(g), "size", new Vector3(x, y, z > 0 ? z : x));
        b.isTrigger = true;
        return b;
    }
    void Go()
    {
        foreach (GameObject g in roots) g.SetActive(true);
        roots.Clear();
        EngineHost.Step();
    }
    // A duck of the scene, added as GeneralManager adds a spawned one.
    DuckManager D(string id, Vector3 at, bool add = true)
    {
        var d = C<DuckManager>(PoolScene.Duck(id, typeof(DuckManager), null, s.BaseSet));
        d.NoRandForceOnStart = true;
        d.transform.position = at;
        d.gameObject.SetActive(true);
        if (add) s.General.AddDuck(d, id);
        return d;
    }
    // The player clicks the object: it is put under the mouse, in front of the main camera.
    static void ClickOn(Component c)
    {
        Transform cam = Camera.main.transform;
        Vector3 p = c.transform.position;
        c.transform.position = cam.position + cam.forward * 2f;
        Click();
        c.transform.position = p;
    }
    static Item NewItem(string id) => S(ScriptableObject.CreateInstance<Item>(), "ID", id, "itemName", new LocalizedString("Items", id),
        "previewSprite", Sprite.Create(null, new Rect(), Vector2.zero));
    static List<Item> Active() => (List<Item>)EngineHost.Get(InventoryManager.Instance, "activeItems");

    void Gate()
    {
        GameObject p = R("IcePool", new Vector3(0, 50, 0), typeof(BoxCollider), typeof(IcePool));
        Trig(p, 20f);
        ice = C<IcePool>(p);
        GameObject t = R("TurnStile", new Vector3(30, 50, 0), typeof(Animator), typeof(TurnStile));
        K("Barrier", t);
        K("Push", t).SetActive(false);
        GameObject c = K("Count", t, typeof(BoxCollider), typeof(CountDucksTrigger));
        Trig(c, 2f);
        c.SetActive(false);
        ts = S(C<TurnStile>(t), "icePool", ice);
        count = C<CountDucksTrigger>(c);
    }

    [Fact]
    public void IcePoolCountsDucksAndTheTurnstileOpensForThemThenClosesAfterThree()
    {
        s = Pool();
        Gate();
        Go();
        int opened = 0, closed = 0;
        ts.OnTurnstileOpen += () => opened++;
        ts.OnTurnstileClose += () => closed++;
        ts.Open();
        Assert.True(C<Animator>(ts.gameObject).GetBool("BarrierOpen"));
        Assert.Equal(0, opened); // no duck in the ice pool yet: it retries
        DuckManager d = D("DuckIce", new Vector3(0, 50, 0));
        EngineHost.Run(10.1f);
        Assert.Equal(1, opened);
        Assert.Equal(1, ice.NumDucksInIcePool);
        Assert.True(d.ForceStayUp);
        Assert.True(AchievementsManager.IsDone(AchievementType.IcePool));
        var through = new List<DuckManager>();
        for (int i = 0; i < 3; i++)
        {
            Assert.Equal(0, closed);
            through.Add(D("DuckGate" + i, new Vector3(30, 50, 0)));
            EngineHost.Step();
        }
        Assert.Equal(1, closed);
        Assert.All(through, x => Assert.True(x.NoAction && count.DuckIsOut(x)));
        Assert.False(C<Animator>(ts.gameObject).GetBool("BarrierOpen") || ts.transform.GetChild(1).gameObject.activeSelf);
        d.transform.position = new Vector3(0, 80, 0);
        EngineHost.Step();
        Assert.Equal(0, ice.NumDucksInIcePool);
    }

    [Fact]
    public void CableCarLeavesOnTimeOrFullAndBringsBackARescuedDuck()
    {
        s = Pool();
        UnityEngine.SceneManagement.SceneManager.SetActiveSceneName("dlc2Env");
        Gate();
        GameObject car = R("Cablecar", Vector3.zero, typeof(Cablecar));
        Animator doors = C<Animator>(K("Doors", car, typeof(Animator))), move = C<Animator>(K("Car", car, typeof(Animator)));
        GameObject cab = R("Cabin", new Vector3(60, 50, 0), typeof(BoxCollider), typeof(CableCarCabin));
        K("WaitPoint", cab);
        GameObject dog = PoolScene.Duck("DuckWinter3Dog", typeof(DuckManager), cab.transform, s.BaseSet);
        dog.SetActive(false);
        BoxCollider trigger = Trig(cab, 4f);
        trigger.enabled = false;
        var cabin = S(C<CableCarCabin>(cab), "turnStile", ts, "ducksCounter", count, "cabinTrigger", trigger);
        Cablecar cc = S(C<Cablecar>(car), "turnStile", ts, "cablecarCabin", cabin, "AnimDoors", doors, "CableCarAnimator", move,
            "cableCarSource", Src(), "cableCarDoorsSource", Src(), "DoorsSounds", Enumerable.Range(0, 6).Select(i => PoolScene.Clip("Door" + i)).ToArray());
        S(cabin, "cablecar", cc);
        Go();
        EngineHost.Run(180.5f, 0.1f);
        Assert.Equal(new[] { "GoToIcePool" }, move.triggersSet);
        cc.OpenDoor();
        Assert.True(doors.GetBool("DoorOpen") && cabin.IsWaiting && C<Animator>(ts.gameObject).GetBool("BarrierOpen"));
        EngineHost.Run(121f, 0.1f); // nobody came: it leaves on time, empty, and the barrier closes
        Assert.False(cabin.IsWaiting || C<Animator>(ts.gameObject).GetBool("BarrierOpen"));
        Assert.Equal("GoToIndoorPool", move.triggersSet.Last());
        Assert.False(AchievementsManager.IsDone(AchievementType.Funicular));

        DuckManager lost = D("DuckLost", new Vector3(2000, 50, 0)); // drifted out to sea
        EngineHost.Step();
        Assert.False(lost.gameObject.activeSelf || s.General.Ducks.Contains(lost.gameObject));
        cc.OpenDoorDown();
        EngineHost.Run(3.1f);
        Assert.Equal("GoDown", move.triggersSet.Last());
        cc.CloseDoorDown();
        EngineHost.Run(120.5f, 0.1f);
        Assert.Equal("GoToIcePool", move.triggersSet.Last());
        cc.OnGoToIcePool();
        Assert.True(lost.gameObject.activeSelf && dog.activeSelf);
        Assert.Contains(lost.gameObject, s.General.Ducks);
        Assert.Contains(dog, s.General.Ducks);
        Assert.Contains("DuckWinter3Dog", s.Saves.GetDucks().ducksFound);
        Assert.Equal(1, count.NumDucksToCloseGate);

        cc.OpenDoor(); // the rescued duck and the dog are aboard: a third duck fills the cabin
        DuckManager third = D("DuckThird", new Vector3(60, 50, 1));
        EngineHost.Run(1.2f);
        Assert.False(cabin.IsWaiting);
        Assert.Equal(cab.transform, third.transform.parent);
        Assert.Equal("GoToIndoorPool", move.triggersSet.Last());
        Assert.True(AchievementsManager.IsDone(AchievementType.Funicular));
        cc.OpenDoorDown();
        Assert.Null(third.transform.parent);
        Assert.False(trigger.enabled);
        Assert.Equal(3, count.NumDucksToCloseGate);
    }

    [Fact]
    public void SnowploughLeavesChasesBacksOffAWallAndGoesHome()
    {
        s = Pool();
        Gate();
        int wall = LayerMask.NameToLayer("SnowWall");
        GameObject plough = R("Snowplow", new Vector3(0, 50, 40), typeof(Rigidbody), typeof(BoxCollider), typeof(AudioSource), typeof(Snowplow));
        K("Model", plough, typeof(Animator));
        C<Rigidbody>(plough).drag = 1f;
        Trig(R("SnowPlowTrigger", new Vector3(0, 50, 50), typeof(BoxCollider)), 10f, 10f, 2f);
        GameObject w = R("Wall", new Vector3(0, 50, -15), typeof(BoxCollider));
        Trig(w, 30f, 4f, 1f);
        w.layer = wall;
        Animator shutter = C<Animator>(R("Shutter", Vector3.zero, typeof(Animator)));
        Snowplow sp = S(C<Snowplow>(plough), "icePool", ice, "turnStile", ts, "shutterAnimator", shutter, "duckCounter", count,
            "POIs", new[] { R("Comeback", new Vector3(0, 50, 20)).transform, R("Zone1", new Vector3(0, 50, 0)).transform },
            "collisionLayerMask", (LayerMask)(1 << wall), "duckLayer", (LayerMask)(1 << LayerMask.NameToLayer("Entity")),
            "sounds", Enumerable.Range(0, 4).Select(i => PoolScene.Clip("Plow" + i)).ToArray(), "RotationSpeed", 5f);
        Go();
        D("DuckIce", new Vector3(0, 50, -5));
        EngineHost.Step();
        ts.Open();
        Assert.True(shutter.GetBool("openSerranda"));
        Rigidbody rb = C<Rigidbody>(plough);
        EngineHost.Run(5.7f);
        Assert.True(rb.velocity.z < -10f); // out toward ComebackPoint
        bool backed = false;
        for (int i = 0; i < 900 && !backed; i++)
        {
            EngineHost.Step();
            backed = rb.velocity.z > 5f;
        }
        Assert.Contains("On POI", Log);
        Assert.True(backed);
        Assert.True(plough.transform.position.z < 10f); // it had chased the duck down to the wall
        EngineHost.Run(6f);
        ts.Close();
        Assert.Contains("Come back home", Log);
        EngineHost.Run(30f);
        Assert.False(plough.activeSelf || shutter.GetBool("openSerranda"));
    }

    [Fact]
    public void WoodpeckerVisitsThreeTimesThenTheIcedDuckFalls()
    {
        s = Pool();
        GameObject iced = PoolScene.Duck("DuckWinter1Iced", typeof(DuckManager), null, s.BaseSet);
        C<DuckManager>(iced).NoAction = true;
        IcedDuck icedDuck = S(iced.AddComponent<IcedDuck>(), "iceCube", C<SkinnedMeshRenderer>(K("Ice", iced, typeof(SkinnedMeshRenderer))));
        roots.Add(iced);
        GameObject pecker = R("Pecker", new Vector3(0, 60, 0), typeof(Animator), typeof(AudioSource), typeof(PeckerMove));
        Woodpecker wp = C<Woodpecker>(R("Woodpecker", Vector3.zero, typeof(Woodpecker)));
        S(C<PeckerMove>(pecker), "woodpecker", wp, "startingGlideDuration", 3f, "flyAwayDuration", 2f,
            "endPosition", R("Branch", new Vector3(0, 55, 0)).transform, "awayEndPosition", R("Away", new Vector3(0, 70, 0)).transform);
        S(wp, "timeSpawnPecker", new RandomValues<float> { minValue = 30f, maxValue = 30f }, "peckerMove", C<PeckerMove>(pecker), "icedDuck", icedDuck);
        Go();
        EngineHost.Run(34f);
        Assert.Equal(55f, pecker.transform.position.y, 2);
        EngineHost.Run(20f);
        Assert.False(pecker.activeSelf);
        EngineHost.Run(53f);
        Assert.True(C<Rigidbody>(iced).isKinematic);
        EngineHost.Run(1.5f);
        Assert.Equal(3, Log.Count(l => l == "CompletePecker"));
        Assert.Equal(9, C<Animator>(pecker).triggersSet.Count(t => t == "StartEat"));
        Assert.False(C<Rigidbody>(iced).isKinematic || C<DuckManager>(iced).NoAction);
        Assert.Contains(iced, s.General.Ducks);
        Assert.True(AchievementsManager.IsDone(AchievementType.IceDuck));
    }

    [Fact]
    public void NamingLSDinaShowsTheCodeAndMakesTheRadioHotspotClickable()
    {
        s = Pool();
        GameObject spot = R("RadioHotspot", new Vector3(5, 1, 0), typeof(BoxCollider), typeof(HotspotIdentifier));
        S(C<HotspotIdentifier>(spot), "hotspotID", 2);
        S(C<FirstClueRadio>(R("Radio", Vector3.zero, typeof(FirstClueRadio))), "radioHotspot", C<HotspotIdentifier>(spot));
        s.Hotspots[2].IsClickable = false;
        DuckManager psy = D("Duck22Psichedelic", new Vector3(3, 0, 0));
        Go();
        Assert.False(s.Hotspots[2].IsClickable);
        s.Book.GetUI("Duck22Psichedelic").OnNameEdited("LSDina");
        Assert.Equal(s.Saves.GetDucks().GetDecryptedCode().Substring(0, 2), psy.duckName.text);
        Assert.True(s.Hotspots[2].IsClickable);
        Assert.Equal(LayerMask.NameToLayer("Hotspots"), spot.layer);
    }

    [Fact]
    public void ScrollingTunesTheRadioBetweenStationsAndNoise()
    {
        s = Pool();
        AudioSource[] st = { Src(0), Src(0), Src(0) };
        AudioSource noise = Src(0);
        GameObject bar = R("Bar", Vector3.zero);
        S(C<RadioTuner>(R("Tuner", Vector3.zero, typeof(RadioTuner))), "stations", st, "noiseStation", noise, "frequencyBar", bar,
            "barStart", R("A", Vector3.zero).transform, "barEnd", R("B", new Vector3(10, 0, 0)).transform, "scrollSensitivity", 1f);
        Go();
        Input.SetAxis("Mouse ScrollWheel", -0.55f);
        EngineHost.Step();
        Assert.Equal(0.425f, st[0].volume, 3);
        Assert.Equal(0.425f, noise.volume, 3);
        Input.SetAxis("Mouse ScrollWheel", -1.45f);
        EngineHost.Step();
        Assert.Equal(0.85f, st[1].volume, 3);
        Assert.Equal(0f, noise.volume, 3);
        Assert.Equal(4f, bar.transform.position.x, 3);
    }

    void Keypad()
    {
        GameObject b = R("Bunker", Vector3.zero, typeof(BunkerMgr));
        GameObject black = K("Black", b, typeof(Image));
        C<Image>(black).color = new Color(0, 0, 0, 0);
        black.SetActive(false);
        AudioSourcesController Fader(float v) => S(C<AudioSourcesController>(R("Fader", Vector3.zero, typeof(AudioSourcesController))), "audioSources", new[] { Src(v) });
        AudioSourcesController ambient = Fader(0.6f);
        ambient.LoadVolumesOnAwake = ambient.SetZeroVolumesOnAwake = true;
        bunker = S(C<BunkerMgr>(b), "blackScreen", C<Image>(black), "generalManager", s.General, "ambient", ambient, "radio", Fader(0.8f),
            "poolSFX", R("PoolSFX", Vector3.zero, typeof(AudioMixerController)).GetComponent<AudioMixerController>());
        GameObject p = R("Keypad", Vector3.zero, typeof(MeshRenderer), typeof(AudioSource), typeof(KeypadMgr));
        GameObject buttons = K("Buttons", p);
        key = S(C<KeyButtonObj>(K("Key", buttons, typeof(BoxCollider), typeof(KeyButtonObj))), "keypadMgr", C<KeypadMgr>(p));
        pad = S(C<KeypadMgr>(p), "display", C<TextMesh>(K("Display", p, typeof(TextMesh))), "bunkerMgr", bunker, "buttonsParent", buttons.transform,
            "OkSound", PoolScene.Clip("Ok"), "WrongSound", PoolScene.Clip("Wrong"), "ButtonSound", PoolScene.Clip("Beep"));
        pad.KeypadMats = new[] { new Material("Idle"), new Material("Ok"), new Material("Wrong") };
        for (int i = 3; i < 5; i++) s.Hotspots.Add(S(new Hotspot(), "position", R("View" + i, new Vector3(i * 10, 3, 0)).transform));
    }

    void Type(string text)
    {
        foreach (char c in text)
        {
            S(key, "keyCode", c);
            ClickOn(key);
        }
    }

    [Fact]
    public void KeypadOpensTheBunkerOnTheSavedCodeAndClearsAWrongOne()
    {
        s = Pool();
        Keypad();
        Go();
        string code = s.Saves.GetDucks().GetDecryptedCode();
        Assert.Matches("^[0-9]{4}$", code);
        var again = new GameObject("Again").AddComponent<DucksFile>();
        again.Load();
        Assert.Equal(code, again.GetDecryptedCode()); // kept in the collection file
        TextMesh display = (TextMesh)EngineHost.Get(pad, "display");
        Type(code == "1234" ? "4321" : "1234");
        Type("9");
        Assert.Equal(4, display.text.Length); // presses wait for the check
        EngineHost.Run(1.05f);
        Assert.Equal("Wrong", C<MeshRenderer>(pad.gameObject).sharedMaterial.name);
        Assert.Equal("", display.text);
        Assert.False(pad.IsOpen);
        EngineHost.Run(1.05f);
        Assert.Equal("Idle", C<MeshRenderer>(pad.gameObject).sharedMaterial.name);
        Type(code);
        EngineHost.Run(1.05f);
        Assert.Equal("Ok", C<MeshRenderer>(pad.gameObject).sharedMaterial.name);
        Assert.True(pad.IsOpen);
        Assert.False(key.gameObject.activeInHierarchy || s.General.CanSwitchHotSpotWithButton);
        Assert.Equal(BunkerStatus.Entering, EngineHost.Get(bunker, "status"));
    }

    [Fact]
    public void BunkerEnterAndExitFadeToBlackSwitchViewsAndFadeAudio()
    {
        s = Pool();
        Keypad();
        Go();
        float sfx() { s.Mixer.GetFloat("SFXVolume", out float v); return v; }
        AudioSource amb = ((AudioSource[])EngineHost.Get(EngineHost.Get(bunker, "ambient"), "audioSources"))[0];
        AudioSource radio = ((AudioSource[])EngineHost.Get(EngineHost.Get(bunker, "radio"), "audioSources"))[0];
        Image black = (Image)EngineHost.Get(bunker, "blackScreen");
        Assert.Equal(0f, amb.volume);
        float sfx0 = sfx();
        bunker.OnBunkerEnter();
        EngineHost.Run(2.1f);
        Assert.True(black.gameObject.activeSelf && black.color.a >= 1f);
        Assert.Equal(4, EngineHost.Get(s.General, "currentHotspotIndex"));
        Assert.Equal(s.Hotspots[4].GetPosition().position, s.Rig.transform.position);
        EngineHost.Run(6f);
        Assert.False(black.gameObject.activeSelf);
        Assert.Equal(0f, radio.volume);
        Assert.Equal(0.6f, amb.volume, 3);
        Assert.True(sfx() < sfx0 - 100f);
        bunker.OnBunkerExit();
        EngineHost.Run(2.1f);
        Assert.Equal(0, EngineHost.Get(s.General, "currentHotspotIndex"));
        Assert.True(s.General.CanSwitchHotSpotWithButton);
        EngineHost.Run(6f);
        Assert.False(bunker.gameObject.activeSelf);
        Assert.Equal(0f, amb.volume);
        Assert.Equal(0.8f, radio.volume, 3);
        Assert.Equal(sfx0, sfx(), 3);
    }

    [Fact]
    public void ClickedCanGlitchesAddsItsItemPausesAndShowsTheInventory()
    {
        s = Pool();
        Item item = NewItem("Can1");
        Active().Add(item);
        GameObject ui = PoolScene.Node("InventoryUI");
        var glitch = C<CameraFilterPack_FX_Glitch1>(R("Glitch", Vector3.zero, typeof(CameraFilterPack_FX_Glitch1)));
        glitch.enabled = false;
        AudioSource sfx = Src();
        GameObject can = R("Can", Vector3.zero, typeof(BoxCollider), typeof(Animator), typeof(Addable));
        Addable add = S(C<Addable>(can), "itemToAdd", item, "pauseManager", C<PauseManager>(s.GeneralObject), "inventoryUI", ui,
            "errorSource", Src(), "errorSound", PoolScene.Clip("Err"), "glitchFX", glitch, "glitchSFX", sfx, "IsClickable", true);
        GameObject found = R("FoundCan", Vector3.zero);
        S(C<CanEvent>(R("Cans", Vector3.zero, typeof(CanEvent))), "activeCans", new[] { add },
            "foundCans", new[] { new CanEvent.Cans { RelatedItem = item, Can = found } });
        found.SetActive(false);
        Go();
        found.SetActive(false);
        ClickOn(add);
        Assert.True(C<Animator>(can).GetBool("IsClicked"));
        Assert.False(add.IsClickable);
        add.OnAnimationEnd(); // the clip's event
        Assert.True(glitch.enabled && sfx.isPlaying);
        Assert.Equal(new[] { item }, InventoryManager.Instance.GetInventory());
        Assert.False(can.activeSelf);
        Assert.True(found.activeSelf);
        EngineHost.Run(1.05f);
        Assert.False(glitch.enabled || sfx.isPlaying);
        Assert.True(C<PauseManager>(s.GeneralObject).IsPaused && ui.activeSelf);
    }

    [Fact]
    public void InventoryLoadsSavesAndShowsOnlyActiveItemsOnce()
    {
        s = PoolScene.Build();
        Item a = NewItem("A"), b = NewItem("B"), off = NewItem("Off");
        Active().AddRange(new[] { a, b });
        s.Saves.GetDucks().inventory.Add("A"); // collected in an earlier session
        s.Saves.GetDucks().Save();
        EngineHost.Step();
        Assert.Equal(new[] { a }, InventoryManager.Instance.GetInventory());
        GameObject inv = R("Inventory", Vector3.zero, typeof(InventoryUI));
        GameObject slot = K("Slot", s.Prefabs, typeof(Image), typeof(InventoryItemUI));
        S(C<InventoryItemUI>(slot), "previewImage", C<Image>(slot));
        GameObject open = K("Open", inv, typeof(Button));
        open.SetActive(false);
        Transform spawn = K("Slots", inv).transform;
        S(C<InventoryUI>(inv), "inventorySpawn", spawn, "openButton", C<Button>(open), "inventoryItemPrefab", slot);
        GameObject canA = R("CanA", Vector3.zero, typeof(Addable)), foundA = R("FoundA", Vector3.zero), foundB = R("FoundB", Vector3.zero);
        S(C<Addable>(canA), "itemToAdd", a);
        S(C<CanEvent>(R("Cans", Vector3.zero, typeof(CanEvent))), "activeCans", new[] { C<Addable>(canA) }, "foundCans",
            new[] { new CanEvent.Cans { RelatedItem = a, Can = foundA }, new CanEvent.Cans { RelatedItem = b, Can = foundB } });
        Go();
        Assert.True(open.activeSelf && foundA.activeSelf && !canA.activeSelf && !foundB.activeSelf);
        Assert.Equal(1, spawn.childCount);
        InventoryManager.Instance.AddItem(b);
        InventoryManager.Instance.AddItem(b);
        InventoryManager.Instance.AddItem(off);
        Assert.Equal(new[] { a, b }, InventoryManager.Instance.GetInventory());
        Assert.Contains(Log, l => l.Contains("[ID:B] is already in your inventory"));
        Assert.Contains(Log, l => l.Contains("[ID:Off] is currently not active"));
        Assert.Equal(2, spawn.childCount);
        Assert.Equal(b.GetPreview(), C<Image>(spawn.GetChild(1).gameObject).sprite);
        Assert.True(foundB.activeSelf);
        var saved = new GameObject("Saved").AddComponent<DucksFile>();
        saved.Load();
        Assert.Equal(new[] { "A", "B" }, saved.inventory);
    }

    [Fact]
    public void ClickablesAnimateSpawnTheConsoleDuckOnceAndPushTheItem()
    {
        s = Pool();
        GameObject lever = R("Lever", Vector3.zero, typeof(BoxCollider), typeof(Animator), typeof(AnimatedClickableItem));
        S(C<AnimatedClickableItem>(lever), "animator", C<Animator>(lever), "IsClickable", true);
        GameObject console = R("Console", Vector3.zero, typeof(BoxCollider), typeof(Animator), typeof(AudioSource), typeof(ConsoleSpawnButton));
        GameObject duck = PoolScene.Duck("DuckConsole", typeof(DuckManager), null, s.BaseSet);
        S(C<ConsoleSpawnButton>(console), "duckToSpawn", C<DuckManager>(duck), "generalManager", s.General, "IsClickable", true);
        GameObject ball = R("Ball", Vector3.zero, typeof(BoxCollider), typeof(Rigidbody), typeof(ItemImpulse));
        S(C<ItemImpulse>(ball), "rb", C<Rigidbody>(ball), "speed", 4f, "IsClickable", true);
        Go();
        ClickOn(C<Transform>(lever));
        Assert.True(C<Animator>(lever).GetBool("IsClicked"));
        Assert.False(C<BoxCollider>(lever).enabled);
        ClickOn(C<Transform>(console));
        Assert.True(duck.activeSelf && C<Animator>(console).GetBool("IsClicked"));
        Assert.Contains(duck, s.General.Ducks);
        C<ConsoleSpawnButton>(console).IsClickable = C<BoxCollider>(console).enabled = true;
        ClickOn(C<Transform>(console));
        Assert.Equal(1, s.General.Ducks.Count(d => d == duck));
        ClickOn(C<Transform>(ball));
        EngineHost.Step();
        Rigidbody rb = C<Rigidbody>(ball);
        Assert.Equal(4f, rb.velocity.magnitude, 3);
        Assert.Equal(0f, rb.velocity.y);
    }

    [Fact]
    public void ClickingThePopcornMachineStartsPopping()
    {
        s = Pool();
        GameObject corn = K("Popcorn", s.Prefabs, typeof(Rigidbody));
        GameObject machine = R("Popper", new Vector3(0, 20, 0), typeof(PopcornPopper));
        GameObject nozzle = K("Nozzle", machine);
        PopcornPopper pp = S(C<PopcornPopper>(machine), "popcornPrefab", corn, "spawnPoint", nozzle.transform, "popInterval", 0.5f);
        GameObject button = R("PopButton", Vector3.zero, typeof(BoxCollider), typeof(ClickToActivatePopcorn));
        C<ClickToActivatePopcorn>(button).popcornSpawner = pp;
        Go();
        Func<Rigidbody[]> pops = () => UnityEngine.Object.FindObjectsOfType<Rigidbody>().Where(r => r.name == "Popcorn(Clone)").ToArray();
        EngineHost.Run(1f);
        Assert.Empty(pops());
        ClickOn(button.transform);
        EngineHost.Run(2f);
        Assert.InRange(pops().Length, 3, 4);
        Assert.All(pops(), r => Assert.True(r.velocity.magnitude > 0.5f && (r.transform.position - nozzle.transform.position).magnitude < 10f));
    }
}
