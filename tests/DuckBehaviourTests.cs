/*
 * Tests duck behaviours by building each duck through the pool scene's Duck helper, giving it the
 * children it needs and assigning its members in name/value pairs with Set, then driving the
 * engine with Run and Step and asserting on activity, velocities, materials, log lines and
 * achievements. Ducks stay inactive until On, so all wiring is in place before a behaviour's first
 * frame. Night moves the environment clock between 22 and 12 hours. Aim and Click play the part of
 * the player's pointer. Timed ranges are given equal bounds so events fire at known seconds.
 */
using System;
using UnityEngine;
using UnityEngine.Rendering.PostProcessing;
using UnityEngine.UI;
using Xunit;
using static AchievementsManager;
using static PoolScene;
using static Xunit.Assert;
using A = AchievementType;

// Duck behaviours, on ducks built as their prefabs are and dropped in the pool scene.
public class DuckBehaviourTests : EngineTest
{
    /// <summary>
    /// xUnit builds a new instance for every test, so each test gets a scene of its own from Pool.
    /// </summary>
    readonly PoolScene s;
    public DuckBehaviourTests() { s = Pool(); }

    // A pool duck at x with behaviour T; its root stays inactive until On.
    static T D<T>(float x, string id = "D") where T : Component
    {
        // When T derives from DuckManager it is used as the duck's manager type, so the behaviour
        // is the manager. Any other T gets a plain DuckManager, and T is added by the last line
        // unless the duck already has one.
        GameObject d = Duck(id, typeof(T).IsSubclassOf(typeof(DuckManager)) ? typeof(T) : typeof(DuckManager), null, null);
        // This is set while the root is still inactive, so the flag is in place before the duck's
        // start-up code runs.
        d.GetComponent<DuckManager>().NoRandForceOnStart = true; At(d.transform, x);
        return d.GetComponent<T>() ?? (T)d.AddComponent(typeof(T));
    }
    static GameObject N(string name, Component parent, params Type[] t) => Node(name, parent.transform, t);
    /// <summary>
    /// The node is named after the component type, so two calls on one parent give same-named
    /// siblings; GetComponent returns the component that N just put on it.
    /// </summary>
    static C N<C>(Component p) where C : Component => N(typeof(C).Name, p, typeof(C)).GetComponent<C>();
    static GameObject Off(GameObject g) { g.SetActive(false); return g; }
    static void On(params Component[] cs) { foreach (Component c in cs) c.gameObject.SetActive(true); }
    /// <summary>
    /// An existing BoxCollider on g is reused, so calling this on a duck's own object turns its
    /// collider into a trigger instead of adding a second one. The box is a cube of side size, so
    /// size 8 reaches 4 units each way.
    /// </summary>
    static BoxCollider Trig(GameObject g, float size) => Set(g.GetComponent<BoxCollider>() ?? g.AddComponent<BoxCollider>(), "isTrigger", true, "size", Vector3.one * size);
    static MeshRenderer Body(Component d) => N<MeshRenderer>(d.transform.GetChild(0)); // the model, under child 0
    static AudioSource Src(Component c) { var a = N<AudioSource>(c); a.clip = Clip("c", 60); return a; }
    static ParticleSystem Fx(Component c) => N<ParticleSystem>(c);
    static DuckManager M(Component c) => c.GetComponent<DuckManager>();
    static Rigidbody Rb(Component c) => c.GetComponent<Rigidbody>();
    static bool Act(Component c) => c.gameObject.activeSelf;
    static bool Act(GameObject g) => g.activeSelf;
    /// <summary>
    /// Tests call Step or Run after this, so behaviours see the new hour on the next frame.
    /// </summary>
    static void Night(bool on) => Enviro.EnviroManager.instance.Time.hours = on ? 22 : 12;
    static void Run(float t) => EngineHost.Run(t);
    static void Step() => EngineHost.Step();
    static void At(Component c, float x, float z = 0) => c.transform.position = new Vector3(x, 0, z);
    /// <summary>
    /// The mask has only the Entity layer's bit set; for example, layer 8 would give 1 &lt;&lt; 8 =
    /// 256.
    /// </summary>
    static LayerMask Entity => 1 << LayerMask.NameToLayer("Entity");
    screenshot Shooter() => s.Camera.GetComponent<screenshot>();

    // Right click for selection mode, mouse at the screen centre: returns the point a click hits.
    static Vector3 Aim()
    {
        Click(1); Input.SetMousePosition(new Vector3(Screen.width / 2f, Screen.height / 2f, 0));
        // The point is 8 units along the main camera's forward axis. Callers move a duck or a spot
        // there, so the next Click lands on it.
        return Camera.main.transform.position + Camera.main.transform.forward * 8;
    }

    [Fact]
    public void FlowerPotGrowsOnceAndBeeOrbitsItsFlower()
    {
        var p = D<FlowerPotDuck>(23); var bee = D<BeeDuck>(20);
        Set(p, "FirstStage", N("Small", p), "SecondStage", Off(N("Grown", p)), "FlowerTrigger", Trig(Off(N("FlowerTrigger", p)), 8).gameObject);
        // FirstStage is turned back on between the two GrowUp calls. Finding it still active
        // afterwards is what shows the second call did not grow the pot again.
        On(p, bee); p.GrowUp(); p.FirstStage.SetActive(true); p.GrowUp(); Run(3);
        True(Act(p.FirstStage) && Act(p.SecondStage) && p.IsGrown);
        InRange((bee.transform.position - p.transform.position).magnitude, 2.5f, 5f);
        True(Mathf.Abs(Rb(bee).velocity.magnitude - 5) < 1e-3f && IsDone(A.Bee));
        // At x 40 the pot is 17 units from the bee, well past the 8-unit trigger. Zeroing the
        // bee's velocity then shows it stops driving itself once its flower is gone.
        At(p, 40); Step(); Rb(bee).velocity = Vector3.zero; Run(0.1f);
        Equal(Vector3.zero, Rb(bee).velocity);
    }

    [Fact]
    public void BottleBreaksOnceWhenCrashed()
    {
        var b = D<BottleDuck>(20);
        GameObject glass = Off(N("Glass", b, typeof(Rigidbody))), ship = N("Ship", b), broken = Off(N("Broken", b)), whole = N("Whole", b);
        var sail = Off(N("Sail", ship.transform, typeof(BoxCollider))).GetComponent<BoxCollider>();
        sail.enabled = false;
        AudioSource src = Src(b);
        Set(b, "glassPiece", glass, "ship", ship, "brokenMesh", broken, "normalMesh", whole, "glassSource", src);
        On(b); Step();
        ICrashable crash = b;
        // OnCrash is called twice through the interface. A single Rigidbody on the ship afterwards
        // shows the break ran once.
        crash.OnCrash(); crash.OnCrash(); Step();
        True(!Act(whole) && Act(broken) && Act(glass) && Act(sail) && sail.enabled && src.isPlaying && IsDone(A.BottleBroke));
        True(glass.transform.parent == null && ship.transform.parent == null && ship.GetComponents<Rigidbody>().Length == 1);
    }

    [Fact]
    public void BullChargesATargetWhenItMayAct()
    {
        var b = D<BullDuck>(20); var t = D<BullTargetDuck>(20);
        // A range of (1, 1) makes the wait exactly 1 s, so the bull would already have charged
        // within Run(2) if NoAction had not held it.
        Set(b, "randomTimeRange", new Vector2(1, 1), "duckLayer", Entity);
        // The target at (20, 0, 20) is straight along +z from the bull at x 20, which is why the
        // charge shows up in velocity.z.
        At(t, 20, 20); M(b).NoAction = true; On(t, b); Run(2);
        Equal(Vector3.zero, Rb(b).velocity);
        M(b).NoAction = false; Run(0.1f);
        Equal(15f, Rb(b).velocity.z, 2);
        Run(3); // navigationDuration
        // After the navigation time is over, a zeroed velocity stays zero, so the bull is no
        // longer driving itself.
        Rb(b).velocity = Vector3.zero; Run(0.1f);
        Equal(Vector3.zero, Rb(b).velocity);
    }

    [Fact]
    public void ChameleonCopiesATouchingDucksTexture()
    {
        var c = D<ChameleonDuck>(20); var o = D<DuckManager>(25);
        Texture tex = new RenderTexture(1, 1, 0);
        MeshRenderer skin = Body(c);
        skin.material = new Material("c"); Body(o).material = new Material("o") { mainTexture = tex }; c.StartTexture = new RenderTexture(1, 1, 0);
        // The kinematic body keeps the chameleon still while o is moved. Its 2-unit trigger around
        // x 20 reaches x 21, so o overlaps it at 21 and is clear of it at 25.
        Trig(N("Touch", c), 2); Rb(c).isKinematic = true; On(o, c);
        // Each touch first moves o away and waits, so the chameleon gets a new entry at x 21.
        void Touch(float wait) { At(o, 25); Run(wait); At(o, 21); Run(0.1f); }
        Touch(0.1f);
        Same(tex, skin.material.mainTexture);
        // With GiveTexture off, a touch does not copy anything. The copy taken at about 0.2 s is
        // still there at about 14.3 s and has gone back to StartTexture by about 15.4 s.
        o.GiveTexture = false; Touch(14);
        Same(tex, skin.material.mainTexture);
        Touch(1);
        Same(c.StartTexture, skin.material.mainTexture);
    }

    [Fact]
    public void ChewingGumInflatesLiftsAndPops()
    {
        var g = D<ChewingumDuck>(20); MeshRenderer mr = Body(g); mr.material = new Material("duck");
        var bubble = Off(N("Bubble", g, typeof(ConstantForce))).GetComponent<ConstantForce>();
        var gum = new Material("gum"); var anim = N<Animator>(g);
        // The equal range starts chewing at 1 s. The checks at 1.1, 9.1, 11.1 and 21.1 s then
        // bound each stage: inflating, the bubble lifting, the pop to the gum material, and the
        // return to the duck's own material.
        Set(g, "randomTimeRange", new Vector2(1, 1), "bubbleForce", bubble, "gumMat", gum, "mr", mr, "chewSource", Src(g), "animator", anim);
        // own is the material instance taken before any frame runs, so the last check compares
        // sharedMaterial with it by reference.
        On(g); Material own = mr.material; Run(1.1f);
        True(anim.GetBool("isInflating") && !Act(bubble));
        Run(8);
        True(Act(bubble) && bubble.force == Vector3.up);
        Run(2);
        True(!Act(bubble) && !anim.GetBool("isInflating") && mr.sharedMaterial == gum);
        Run(10);
        Same(own, mr.sharedMaterial);
    }

    [Fact]
    public void CyborgViewScansDucksAndFlamingos()
    {
        Shooter(); Transform ui = Node("CyborgUI").transform;
        PostProcessVolume V(string n) => Node(n, null, typeof(PostProcessVolume)).GetComponent<PostProcessVolume>();
        PostProcessVolume vol = V("CyborgVisionVolume"), std = V("Post-process Volume");
        // These are four inactive UI parts reached by index. Child 2 holds the grid, child 3 must
        // turn on in the cyborg view, and child 0 must be off after leaving it.
        for (int i = 0; i < 4; i++) Off(N("Part", ui));
        Transform g = ui.GetChild(2);
        // Arguments are evaluated left to right, so TargetText's Text becomes g's child 0 and
        // TargetInfoText's becomes child 1. Both are read back later.
        TextComposer T() { Text t = N<Text>(g); return Set(N<TextComposer>(t), "targetText", t, "strings", new string[0]); }
        var grid = g.gameObject.AddComponent<CyborgScanningGrid>(); var flamingoPic = new Sprite();
        Set(grid, "TargetText", T(), "TargetInfoText", T(), "TargetSprite", N<Image>(N("Frame", g).transform), "scanningLine", N("Line", g), "flamingoSprite", flamingoPic);
        var c = D<CyborgDuck>(20); var ghost = D<GhostDuck>(40, "DLC3Duck4Ghost"); MeshRenderer mesh = Body(c), ghostMesh = Body(ghost);
        AudioSource src = Src(c); c.EmissiveMat = new Material("glow"); Set(c, "detectMask", Entity, "cyborgMesh", mesh, "cyborgSource", src);
        Set(ghost, "meshRenderer", ghostMesh); M(ghost).ScannedInfo = "Likes parrots"; On(ui, vol, std, ghost, c); s.General.AddDuck(c, "Cyborg", false); Rb(c).isKinematic = true;
        // The cyborg is put where Aim's click lands, and Click selects it. The ghost goes 10 units
        // ahead along z and 0.5 lower, in the scan's path.
        c.transform.position = Aim(); Click(); Vector3 ahead = c.transform.position + new Vector3(0, -0.5f, 10);
        ghost.transform.position = ahead; Run(2.1f);
        True(s.Camera.transform.position == c.transform.position + new Vector3(0, 1.5f, 3) && src.isPlaying && vol.enabled && !std.enabled);
        True(Act(ui.GetChild(3)) && ghostMesh.enabled); // ghosts show in the cyborg view
        var outline = s.General.HighlightManager; var shown = g.GetChild(0).GetComponent<Text>(); Run(1.5f);
        // The ghost is reported as UNKNOWN even though its ScannedInfo was set.
        Equal("TARGET ACQUIRED:\nUNKNOWN", shown.text);
        True(IsDone(A.GhostDetected) && !grid.IsScanning && outline.OutlinedTarget == ghost.transform);
        // Moving the ghost away and putting an Entity-layer object tagged flamingo at the same
        // spot gives the scan a new target; 7.5 s covers the next scan.
        At(ghost, 40); var flamingo = Node("Flamingo", null, typeof(BoxCollider));
        flamingo.tag = "flamingo"; flamingo.layer = LayerMask.NameToLayer("Entity");
        flamingo.transform.position = ahead; flamingo.SetActive(true); Run(7.5f);
        // A flamingo gets an empty info line.
        Equal("TARGET ACQUIRED:\nFlamingo", shown.text); Equal("", g.GetChild(1).GetComponent<Text>().text);
        for (int i = 0; i < 8; i++) { Run(1f); Equal("TARGET ACQUIRED:\nFlamingo", shown.text); } // kept, not typed again
        True(grid.TargetSprite.sprite == flamingoPic && outline.OutlinedTarget == flamingo.transform);
        // At night the cyborg's mesh takes EmissiveMat.
        Night(true); Step();
        Same(c.EmissiveMat, mesh.sharedMaterial);
        // E leaves the view, and every change made on entering is undone: the volumes swap back,
        // the sound stops, ghosts hide, and the UI and the outline turn off.
        Press(KeyCode.E);
        True(!vol.enabled && std.enabled && !src.isPlaying && !ghostMesh.enabled && !Act(ui.GetChild(0)) && !Act(outline));
    }

    [Fact]
    public void DiscoAtNightSpinsAndMakesDancersDance()
    {
        // The dancer is read through its ConstantForce. At x 22 it lies inside the 6-unit floor
        // trigger, which spans x 17 to 23.
        var d = D<DiscoDuck>(20); var spin = D<DancerDuck>(22).GetComponent<ConstantForce>(); BoxCollider floor = Trig(N("Floor", d), 6);
        Light a = N<Light>(d), b = N<Light>(d); floor.enabled = a.enabled = b.enabled = false;
        Set(d, "danceTrigger", floor, "FirstLight", a, "SecondLight", b, "FirstGrad", new Gradient(), "SecondGrad", new Gradient(), "RotSpeed", 90f);
        On(spin, d); Night(true); Run(1);
        // The torque (0, 20, 0) is present only while the floor is on; day resets it to zero.
        True(a.enabled && b.enabled && floor.enabled && spin.relativeTorque == new Vector3(0, 20, 0));
        InRange(d.transform.eulerAngles.y, 80f, 95f); // 90°/s
        Night(false); Step();
        True(!a.enabled && !floor.enabled && spin.relativeTorque == Vector3.zero);
    }

    [Fact]
    public void DragonBreathesFireAndIsPushed()
    {
        var d = D<DragonDuck>(20); var push = d.GetComponent<ConstantForce>(); GameObject flame = Off(N("Flame", d));
        // With a range of (2, 2) the breath starts at 2 s. The check at 2.1 s falls inside the 1 s
        // EffectLasting and the one at 3.1 s falls after it.
        Set(d, "flame", flame, "Vfx", Fx(d), "EffectLasting", 1f, "ForceToApply", 5f, "RandTimesEvent", new Vector2(2, 2));
        On(d); Run(2.1f);
        // The force (0, 0, -5) is ForceToApply pointed backwards, which is why z has gone
        // negative.
        True(d.Firing && Act(flame) && d.Vfx.isPlaying && d.transform.position.z < 0 && push.relativeForce == new Vector3(0, 0, -5));
        Run(1);
        True(!d.Firing && !Act(flame) && push.relativeForce == Vector3.zero);
    }

    [Fact]
    public void FiremanSpraysAndPutsOutBurningDucks()
    {
        var f = D<FiremanDuck>(20); var duck = D<FlammableDuck>(21); Trig(f.gameObject, 4).enabled = false;
        Set(f, "WaterFx", Fx(f), "RandTimesEvent", new Vector2(1, 1), "EffectLasting", 0.5f, "ForceToApply", 5f); duck.VfxFire = Fx(duck);
        On(duck, f); Run(1.1f);
        // At 1.1 s the spray is on, but WateryHelp is not done because nothing is burning yet.
        True(f.Watering && f.WaterFx.isPlaying && !IsDone(A.WateryHelp));
        Run(0.5f);
        False(f.Watering || f.GetComponent<BoxCollider>().enabled);
        // The duck 1 unit away is lit after the timed spray has ended, and it is still put out
        // within 0.5 s.
        duck.LightFire(); Run(0.5f);
        True(!duck.OnFire && !duck.VfxFire.isPlaying && IsDone(A.WateryHelp));
    }

    [Fact]
    public void FireworkLitAtNightFliesBurstsAndGoes()
    {
        var fw = D<FireworkDuck>(20); var fuse = fw.gameObject.AddComponent<FlammableDuck>();
        Set(fuse, "IsFirework", true, "VfxFire", Fx(fw));
        At(fw, 20, -60); // 63 from the pool's firework point
        Set(fw, "RocketTrailFx", Off(N("Trail", fw)), "FireWPrefab", N("Burst", s.Prefabs.transform), "ExplosionPrefab", N("Boom", s.Prefabs.transform),
            "FireworkStart", Clip("go", 60), "RocketForce", 1000f, "TimeEvent", 1f);
        // Lit by day, the firework does not explode. After night falls it does so within a second.
        On(fw); s.General.AddDuck(M(fw), "DLC1Duck4Firework", false); fuse.LightFire(); Run(1.5f);
        False(fw.IsExploding);
        Night(true); Run(1);
        True(fw.IsExploding && Act(fw.RocketTrailFx));
        Run(2);
        // The burst is spawned at the origin, not where the rocket is.
        True(GameObject.Find("Burst(Clone)").transform.position == Vector3.zero && !fw.IsExploding && IsDone(A.Fireworks));
        Run(3);
        // fw == null relies on UnityEngine.Object equality, which treats a destroyed object as
        // null, so this checks the rocket removed itself.
        True(GameObject.Find("Boom(Clone)") && fw == null && s.General.Ducks.Count == 1);
    }

    [Fact]
    public void FireSpreadsToDucksAndTimedHeaters()
    {
        var magma = D<MagmaDuck>(20); var lava = magma.gameObject.AddComponent<FlammableDuck>(); var duck = D<FlammableDuck>(30);
        // This trigger is only 1 unit wide, so the duck counts as touching at x 20.6 but not at
        // 30.
        Trig(magma.gameObject, 1);
        Set(lava, "magma", magma, "VfxFire", Fx(magma)); duck.VfxFire = Fx(duck);
        var h = Node("Heater", null, typeof(BoxCollider), typeof(Heater)).GetComponent<Heater>();
        Transform flame = Trig(Node("Flame", null, typeof(Flame)), 1).transform, warm = N("Warm", h, typeof(BoxCollider)).transform;
        Set(h, "warmCollider", warm.GetComponent<BoxCollider>(), "VfxFire", N("Fire", h), "VfxSteam", new[] { Fx(h) }, "timerMin", 1f, "timerMax", 1f);
        // The flame at 50 and the heater at 40 start away from everything, so nothing lights on
        // the first Step.
        At(flame, 50); At(h, 40); On(magma, duck, h, flame); Step();
        False(h.Heating || Act(warm) || magma.enabled);
        // At 20.6 the duck overlaps magma that is not burning.
        At(duck, 20.6f); Step();
        False(duck.OnFire); // magma that does not burn lights nothing
        // Moving the flame onto the magma lights its FlammableDuck, and that enables the MagmaDuck
        // behaviour.
        At(duck, 30); At(flame, 20); Step();
        True(lava.OnFire && magma.enabled && lava.VfxFire.isPlaying && IsDone(A.OnFire));
        // The burning magma now lights the duck at 20.6, and the heater at 19.4 overlaps them, so
        // heating starts and HotTub is done.
        At(flame, 50); At(duck, 20.6f); At(h, 19.4f); Step();
        True(duck.OnFire && h.Heating && Act(warm) && Act(h.VfxFire) && h.VfxSteam[0].isPlaying && IsDone(A.HotTub));
        // timerMin and timerMax of 1 make heating last exactly 1 s, so it is over by 1.2 s.
        Run(1.2f);
        False(h.Heating || Act(warm) || Act(h.VfxSteam[0]));
    }

    [Fact]
    public void GlowDuckGlowsAtNight()
    {
        var g = D<GlowDuck>(20); MeshRenderer m = Body(g); Set(g, "NormalMat", m.material = new Material("n"), "GlowMat", new Material("g"));
        // NormalMat is also the material first given to the body, so comparing by reference shows
        // day restores the original.
        On(g); Night(true); Step();
        Same(g.GlowMat, m.sharedMaterial);
        Night(false); Step();
        Same(g.NormalMat, m.sharedMaterial);
    }

    [Fact]
    public void IcedDuckMeltsInHotWaterAndFalls() // with the hot water trigger
    {
        var i = D<IcedDuck>(20); var ice = N<SkinnedMeshRenderer>(i);
        var buoy = i.GetComponentInChildren<Suimono.Core.fx_buoyancy>(true);
        Set(i, "iceCube", ice, "meltTime", 2f); M(i).NoAction = true;
        // The hot water trigger at x 30 spans 28 to 32. The duck at 20 starts outside it with
        // NoAction set, which Fall must clear.
        Transform hot = Trig(Node("HotWater", null, typeof(HotWaterTrigger)), 4).transform; At(hot, 30); On(hot, i); Step();
        True(Rb(i).isKinematic && !buoy.enabled);
        At(i, 30); Run(1);
        // A weight above 45 on blend shape 1 after 1 s of a 2 s meltTime shows melting follows
        // time.
        True(i.IsMelting && ice.GetBlendShapeWeight(1) > 45);
        // Leaving the water stops melting at once.
        At(i, 20); Step();
        False(i.IsMelting);
        // Another 1.5 s in the water, after the 1 s already spent, passes the 2 s meltTime, so the
        // ice is gone.
        At(i, 30); Run(1.5f);
        False(Act(ice) || i.IsMelting);
        i.Fall(); // the woodpecker's last peck
        True(!Rb(i).isKinematic && buoy.enabled && !M(i).NoAction && IsDone(A.IceDuck) && s.General.Ducks.Contains(i.gameObject));
    }

    [Fact]
    public void MagnetsAttractAndRepel()
    {
        ConstantForce Pole(float x, char sign)
        {
            var d = D<MagnetDuck>(x);
            // Each magnet duck gets a Magnet child with a 3-unit trigger, so the poles at 20 and
            // 22 overlap.
            Set(Trig(N("Pole", d, typeof(Magnet)), 3).GetComponent<Magnet>(), "MagneticPoleSign", sign);
            On(d);
            return d.GetComponent<ConstantForce>();
        }
        ConstantForce a = Pole(20, '+'), b = Pole(22, '-'); Step();
        // Opposite signs pull the ducks together, with a pushed towards +x, b towards -x, and both
        // forces above 19.
        True(a.force.x > 19 && b.force.x < -19 && IsDone(A.Magnetic));
        // Making both signs '+' turns a's force to -x, away from b.
        b.GetComponentInChildren<Magnet>().MagneticPoleSign = '+'; Step();
        True(a.force.x < -19);
        // At 40, b is out of reach, so a's force drops to zero and the Magnet logs its exit.
        At(b, 40); Step();
        True(a.force == Vector3.zero && Log.Contains("Exit Magnet"));
    }

    [Fact]
    public void NinjaHidesShowsOnSpotsAndIsSpotted()
    {
        var n = D<NinjaDuck>(20); MeshRenderer mesh = Body(n);
        Transform log = Node("Log", null, typeof(MeshRenderer)).transform, spots = Node("NinjaSpots").transform, spot = N("Spot", spots).transform;
        Fx(log);
        // The equal ranges hide the ninja at 1 s, move it to the spot 1 s later, and keep it there
        // 5 s.
        Set(n, "meshRend", mesh, "vfxSmoke", Fx(n), "logToSpawn", log.GetComponent<MeshRenderer>(), "ninjaSource", Src(n), "randomStartHideTime", new Vector2(1, 1),
            "randomHiddenTime", new Vector2(1, 1), "randomOnSpotTime", new Vector2(5, 5));
        s.General.AddDuck(M(n), "Ninja", false); spot.position = Aim(); On(spots, n); Run(1.1f);
        // The log is spawned where the ninja hid, at x 20.
        True(!mesh.enabled && M(n).CantBeSelected && M(n).NoAction && Act(log) && log.position == new Vector3(20, 0, 0));
        Run(1);
        True(n.transform.position == spot.position && mesh.enabled && Rb(n).isKinematic);
        // The click lands at the screen centre, where Aim placed the spot, so it hits the ninja.
        Click();
        True(Log.Contains("Spotted 0") && IsDone(A.NinjaSpotted));
        // 5.4 s after reaching the spot, the ninja is back at x 20 and selectable again.
        Run(5.4f);
        True(n.transform.position == new Vector3(20, 0, 0) && mesh.enabled && !Rb(n).isKinematic && !M(n).CantBeSelected && !M(n).NoAction);
    }
}
