using System;
using System.IO;
using Enviro;
using HighlightPlus;
using UnityEngine;
using UnityEngine.Rendering.PostProcessing;
using UnityEngine.UI;
using Xunit;
using static AchievementsManager;
using static PoolScene;
using A = AchievementType;

// Duck behaviours (jobs 15-31), each on ducks built as their prefabs are and dropped in the pool scene.
public class DuckBehaviourTests : EngineTest
{
    readonly PoolScene s;
    public DuckBehaviourTests() { s = Pool(); }

    // A pool duck at x with behaviour T; its root stays inactive until On.
    static T D<T>(float x, string id = "D") where T : Component
    {
        GameObject d = Duck(id, typeof(T).IsSubclassOf(typeof(DuckManager)) ? typeof(T) : typeof(DuckManager), null, null);
        d.GetComponent<DuckManager>().NoRandForceOnStart = true;
        d.transform.position = new Vector3(x, 0, 0);
        return d.GetComponent<T>() ?? (T)d.AddComponent(typeof(T));
    }
    static GameObject N(string name, Component parent, params Type[] t) => Node(name, parent.transform, t);
    static C N<C>(Component parent) where C : Component => N(typeof(C).Name, parent, typeof(C)).GetComponent<C>();
    static GameObject Off(GameObject g) { g.SetActive(false); return g; }
    static T On<T>(T c) where T : Component { c.gameObject.SetActive(true); return c; }
    static BoxCollider Trig(GameObject g, float size)
    {
        BoxCollider b = g.GetComponent<BoxCollider>() ?? g.AddComponent<BoxCollider>();
        b.isTrigger = true;
        b.size = Vector3.one * size;
        return b;
    }
    static MeshRenderer Body(Component d) => N<MeshRenderer>(d.transform.GetChild(0)); // the model under child 0
    static AudioSource Src(Component c) { var a = N<AudioSource>(c); a.clip = Clip("c", 60); return a; }
    static ParticleSystem Fx(Component c) => N<ParticleSystem>(c);
    static void Night(bool on) => EnviroManager.instance.Time.hours = on ? 22 : 12;
    static void Run(float t) => EngineHost.Run(t);
    static void Step() => EngineHost.Step();
    static void At(Component c, float x, float z = 0) => c.transform.position = new Vector3(x, 0, z);
    static LayerMask Entity => 1 << LayerMask.NameToLayer("Entity");
    screenshot Shooter() { s.Camera.AddComponent<AudioSource>(); return s.Camera.AddComponent<screenshot>(); }

    // Right click for selection mode, mouse at the screen centre: returns the point it aims at.
    static Vector3 Aim()
    {
        Click(1);
        Input.SetMousePosition(new Vector3(Screen.width / 2f, Screen.height / 2f, 0));
        Transform c = Camera.main.transform;
        return c.position + c.forward * 8;
    }

    [Fact]
    public void BeeOrbitsAFlowerAndDropsItWhenFar()
    {
        var bee = D<BeeDuck>(20);
        var rb = bee.GetComponent<Rigidbody>();
        GameObject flower = Node("FlowerTrigger");
        Trig(flower, 8).transform.position = new Vector3(23, 0, 0);
        flower.SetActive(true);
        On(bee);
        Run(3);
        Assert.InRange((bee.transform.position - flower.transform.position).magnitude, 2.5f, 5f);
        Assert.Equal(5f, rb.velocity.magnitude, 3);
        Assert.True(IsDone(A.Bee));
        flower.transform.position = new Vector3(40, 0, 0);
        Step();
        rb.velocity = Vector3.zero;
        Run(0.1f);
        Assert.Equal(Vector3.zero, rb.velocity);
    }

    [Fact]
    public void BottleBreaksOnceWhenCrashed()
    {
        var b = D<BottleDuck>(20);
        GameObject glass = Off(N("Glass", b, typeof(Rigidbody))), ship = N("Ship", b), sail = Off(N("Sail", ship.transform, typeof(BoxCollider)));
        sail.GetComponent<BoxCollider>().enabled = false;
        GameObject broken = Off(N("Broken", b)), normal = N("Normal", b);
        AudioSource src = Src(b);
        Set(b, "glassPiece", glass, "ship", ship, "brokenMesh", broken, "normalMesh", normal, "glassSource", src);
        On(b);
        Step();
        ICrashable crash = b;
        crash.OnCrash();
        crash.OnCrash();
        Step();
        Assert.True(!normal.activeSelf && broken.activeSelf && glass.activeSelf && sail.activeSelf && src.isPlaying);
        Assert.True(glass.transform.parent == null && ship.transform.parent == null);
        Assert.Equal(8f, glass.GetComponent<Rigidbody>().velocity.magnitude, 3);
        Assert.Single(ship.GetComponents<Rigidbody>());
        Assert.Equal(2f, ship.GetComponent<Rigidbody>().velocity.magnitude, 3);
        Assert.True(sail.GetComponent<BoxCollider>().enabled && IsDone(A.BottleBroke));
    }

    [Fact]
    public void BullChargesATargetDuckOnlyWhileItMayAct()
    {
        var b = D<BullDuck>(20);
        var dm = b.GetComponent<DuckManager>();
        var rb = b.GetComponent<Rigidbody>();
        Set(b, "randomTimeRange", Vector2.one, "duckLayer", Entity);
        var t = D<BullTargetDuck>(20);
        At(t, 20, 20);
        On(t);
        dm.NoAction = true;
        On(b);
        Run(2);
        Assert.Equal(Vector3.zero, rb.velocity);
        dm.NoAction = false;
        Run(0.1f);
        Assert.Equal(15f, rb.velocity.z, 2);
        Run(3);
        rb.velocity = Vector3.zero;
        Run(0.1f);
        Assert.Equal(Vector3.zero, rb.velocity);
    }

    [Fact]
    public void ChameleonCopiesATouchingDucksTextureFor15Seconds()
    {
        var c = D<ChameleonDuck>(20);
        MeshRenderer skin = Body(c);
        skin.material = new Material("c");
        c.StartTexture = new Texture2D(1, 1, TextureFormat.RGB24, false);
        Trig(N("Touch", c), 2);
        var o = D<DuckManager>(25);
        var tex = new Texture2D(1, 1, TextureFormat.RGB24, false);
        Body(o).material = new Material("o") { mainTexture = tex };
        On(o);
        On(c);
        void Touch(float wait) { At(o, 25); Run(wait); At(o, 21); Run(0.1f); }
        Touch(0.1f);
        Assert.Same(tex, skin.material.mainTexture);
        o.GiveTexture = false;
        Touch(14);
        Assert.Same(tex, skin.material.mainTexture);
        Touch(1);
        Assert.Same(c.StartTexture, skin.material.mainTexture);
    }

    [Fact]
    public void ChewingGumInflatesLiftsAndPops()
    {
        var g = D<ChewingumDuck>(20);
        MeshRenderer mr = Body(g);
        mr.material = new Material("duck");
        var bubble = Off(N("Bubble", g, typeof(ConstantForce))).GetComponent<ConstantForce>();
        var gum = new Material("gum");
        var anim = N<Animator>(g);
        Set(g, "randomTimeRange", Vector2.one, "bubbleForce", bubble, "gumMat", gum, "mr", mr, "chewSource", Src(g),
            "chewBoopSound", Clip("boop"), "animator", anim);
        On(g);
        Material own = mr.material;
        Run(1.1f);
        Assert.True(anim.GetBool("isInflating") && !bubble.gameObject.activeSelf);
        Run(8);
        Assert.True(bubble.gameObject.activeSelf);
        Assert.Equal(new Vector3(0, 1, 0), bubble.force);
        Run(2);
        Assert.True(!bubble.gameObject.activeSelf && !anim.GetBool("isInflating") && mr.sharedMaterial == gum);
        Run(10);
        Assert.Same(own, mr.sharedMaterial);
    }

    [Fact]
    public void CyborgClickGivesItsViewThatScansDucksAndFlamingos()
    {
        Shooter();
        GameObject ui = Node("CyborgUI"), vol = Node("CyborgVisionVolume", null, typeof(PostProcessVolume)),
            std = Node("Post-process Volume", null, typeof(PostProcessVolume));
        for (int i = 0; i < 4; i++) Off(N("Part", ui.transform));
        Transform g = ui.transform.GetChild(2);
        TextComposer T() { var t = N("T", g, typeof(Text), typeof(TextComposer)).GetComponent<TextComposer>(); return Set(t, "targetText", t.GetComponent<Text>(), "strings", new string[0]); }
        var grid = g.gameObject.AddComponent<CyborgScanningGrid>();
        Sprite duckPic = Sprite.Create(null, default, default), flamingoPic = Sprite.Create(null, default, default);
        grid.TargetText = T();
        grid.TargetInfoText = T();
        grid.TargetSprite = N<Image>(N("Frame", g).transform);
        Set(grid, "scanningLine", N("Line", g), "duckSprite", duckPic, "flamingoSprite", flamingoPic);
        var c = D<CyborgDuck>(20);
        c.EmissiveMat = new Material("glow");
        MeshRenderer mesh = Body(c);
        AudioSource src = Src(c);
        Set(c, "detectMask", Entity, "cyborgMesh", mesh, "cyborgSource", src);
        var ghost = D<GhostDuck>(40, "DLC3Duck4Ghost");
        MeshRenderer ghostMesh = Body(ghost);
        Set(ghost, "meshRenderer", ghostMesh);
        foreach (GameObject o in new[] { ui, vol, std }) o.SetActive(true);
        On(ghost);
        On(c);
        s.General.AddDuck(c, "Cyborg", false);
        c.transform.position = Aim();
        Click();
        Vector3 ahead = c.transform.position + new Vector3(0, -0.5f, 10);
        ghost.transform.position = ahead;
        Run(2.1f);
        Assert.True(s.Camera.transform.position == c.transform.position + new Vector3(0, 1.5f, 3));
        Assert.True(vol.GetComponent<PostProcessVolume>().enabled && !std.GetComponent<PostProcessVolume>().enabled && src.isPlaying);
        for (int i = 0; i < 4; i++) Assert.True(ui.transform.GetChild(i).gameObject.activeSelf);
        Assert.True(ghostMesh.enabled); // ghosts show in the cyborg view
        var outline = s.HighlightObject.GetComponent<HighlightManager>();
        Assert.Same(ghost.transform, outline.OutlinedTarget);
        Run(1.5f);
        Assert.Equal("TARGET ACQUIRED:\nUNKNOWN", g.GetChild(0).GetComponent<Text>().text);
        Assert.True(IsDone(A.GhostDetected) && grid.TargetSprite.sprite == duckPic && !grid.IsScanning);
        At(ghost, 40);
        var flamingo = Node("Flamingo", null, typeof(BoxCollider));
        flamingo.tag = "flamingo";
        flamingo.layer = LayerMask.NameToLayer("Entity");
        flamingo.transform.position = ahead;
        flamingo.SetActive(true);
        Run(7.5f);
        Assert.Equal("TARGET ACQUIRED:\nFlamingo", g.GetChild(0).GetComponent<Text>().text);
        Assert.True(grid.TargetSprite.sprite == flamingoPic && outline.OutlinedTarget == flamingo.transform);
        Night(true);
        Step();
        Assert.Same(c.EmissiveMat, mesh.sharedMaterial);
        Press(KeyCode.E);
        Assert.True(!vol.GetComponent<PostProcessVolume>().enabled && std.GetComponent<PostProcessVolume>().enabled && !src.isPlaying);
        Assert.True(!ghostMesh.enabled && !ui.transform.GetChild(0).gameObject.activeSelf && !outline.gameObject.activeSelf);
    }

    [Fact]
    public void DiscoAtNightLightsUpSpinsAndMakesDancersDance()
    {
        var d = D<DiscoDuck>(20);
        BoxCollider floor = Trig(N("Floor", d), 6);
        floor.enabled = false;
        d.FirstLight = N<Light>(d);
        d.SecondLight = N<Light>(d);
        d.FirstLight.enabled = d.SecondLight.enabled = false;
        d.RotSpeed = 90;
        d.FirstGrad = d.SecondGrad = new Gradient();
        Set(d, "danceTrigger", floor);
        var dancer = D<DancerDuck>(22);
        var spin = dancer.GetComponent<ConstantForce>();
        On(dancer);
        On(d);
        Run(1);
        Assert.True(!d.FirstLight.enabled && spin.relativeTorque == Vector3.zero && d.transform.eulerAngles.y == 0);
        Night(true);
        Run(1);
        Assert.True(d.FirstLight.enabled && d.SecondLight.enabled && floor.enabled);
        Assert.Equal(new Vector3(0, 20, 0), spin.relativeTorque);
        Assert.InRange(d.transform.eulerAngles.y, 80f, 95f);
        Night(false);
        Step();
        Assert.True(!d.FirstLight.enabled && !floor.enabled && spin.relativeTorque == Vector3.zero);
    }

    [Fact]
    public void DragonBreathesFireAndIsPushedWhileItMayAct()
    {
        var d = D<DragonDuck>(20);
        GameObject flame = Off(N("Flame", d));
        Set(d, "flame", flame);
        d.Vfx = Fx(d);
        d.EffectLasting = 1;
        d.ForceToApply = 5;
        d.RandTimesEvent = new Vector2(2, 2);
        var dm = d.GetComponent<DuckManager>();
        dm.NoAction = true;
        On(d);
        Run(3);
        Assert.False(d.Firing);
        dm.NoAction = false;
        Run(2.1f);
        Assert.True(d.Firing && flame.activeSelf && d.Vfx.isPlaying && d.transform.position.z < 0);
        Assert.Equal(new Vector3(0, 0, -5), d.GetComponent<ConstantForce>().relativeForce);
        Run(1);
        Assert.True(!d.Firing && !flame.activeSelf && d.GetComponent<ConstantForce>().relativeForce == Vector3.zero);
    }

    [Fact]
    public void FiremanSpraysAndPutsOutBurningDucks()
    {
        var f = D<FiremanDuck>(20);
        Trig(f.gameObject, 4).enabled = false;
        f.WaterFx = Fx(f);
        f.RandTimesEvent = Vector2.one;
        f.EffectLasting = 0.5f;
        f.ForceToApply = 5;
        var duck = D<FlammableDuck>(21);
        duck.VfxFire = Fx(duck);
        On(duck);
        On(f);
        Run(1.1f);
        Assert.True(f.Watering && f.WaterFx.isPlaying && !IsDone(A.WateryHelp));
        Run(0.5f);
        Assert.False(f.Watering || f.GetComponent<BoxCollider>().enabled);
        duck.LightFire();
        Run(0.5f);
        Assert.False(duck.OnFire || duck.VfxFire.isPlaying);
        Assert.True(IsDone(A.WateryHelp));
    }

    [Fact]
    public void FireworkLitAtNightFliesToTheFireworkPointBurstsAndIsRemoved()
    {
        var fw = D<FireworkDuck>(20);
        At(fw, 20, -60);
        var fuse = fw.gameObject.AddComponent<FlammableDuck>();
        fuse.IsFirework = true;
        fuse.VfxFire = Fx(fw);
        fw.RocketTrailFx = Off(N("Trail", fw));
        fw.FireWPrefab = N("Burst", s.Prefabs.transform);
        fw.ExplosionPrefab = N("Boom", s.Prefabs.transform);
        fw.FireworkStart = Clip("launch", 60);
        fw.RocketForce = 1000;
        fw.TimeEvent = 1;
        On(fw);
        s.General.AddDuck(fw.GetComponent<DuckManager>(), "DLC1Duck4Firework", false);
        fuse.LightFire();
        Run(1.5f);
        Assert.False(fw.IsExploding);
        Night(true);
        Run(1);
        Assert.True(fw.IsExploding && fw.RocketTrailFx.activeSelf && fw.GetComponent<AudioSource>().isPlaying);
        Run(2);
        Assert.True(GameObject.Find("Burst(Clone)").transform.position == Vector3.zero && !fw.IsExploding && IsDone(A.Fireworks));
        Run(1);
        Assert.True(GameObject.Find("Boom(Clone)") && !fw.RocketTrailFx.activeSelf);
        Run(2);
        Assert.True(fw == null);
        Assert.Single(s.General.Ducks);
    }

    [Fact]
    public void FlameAndBurningMagmaLightFlammableDucksAndHeatersThatTurnOffByTimer()
    {
        var magma = D<MagmaDuck>(20);
        Trig(magma.gameObject, 1);
        var lava = magma.gameObject.AddComponent<FlammableDuck>();
        lava.magma = magma;
        lava.VfxFire = Fx(magma);
        var duck = D<FlammableDuck>(30);
        duck.VfxFire = Fx(duck);
        GameObject heat = Node("Heater", null, typeof(BoxCollider), typeof(Heater)), flame = Node("Flame", null, typeof(Flame));
        var h = heat.GetComponent<Heater>();
        h.warmCollider = N("Warm", heat.transform, typeof(BoxCollider)).GetComponent<BoxCollider>();
        h.VfxFire = N("Fire", h);
        h.VfxSteam = new[] { Fx(h) };
        Set(h, "timerMin", 1f, "timerMax", 1f);
        Trig(flame, 1).transform.position = new Vector3(50, 0, 0);
        heat.transform.position = new Vector3(40, 0, 0);
        foreach (Component c in new Component[] { magma, duck, h, flame.transform }) On(c);
        Step();
        Assert.False(h.Heating || h.warmCollider.gameObject.activeSelf || magma.enabled);
        At(duck, 20.6f);
        Step();
        Assert.False(duck.OnFire); // magma that does not burn lights nothing
        At(duck, 30);
        At(flame.transform, 20);
        Step();
        Assert.True(lava.OnFire && magma.enabled && lava.VfxFire.isPlaying && IsDone(A.OnFire));
        At(flame.transform, 50);
        At(duck, 20.6f);
        At(h, 19.4f);
        Step();
        Assert.True(duck.OnFire && h.Heating && h.warmCollider.gameObject.activeSelf && h.VfxFire.activeSelf && h.VfxSteam[0].isPlaying);
        Assert.True(IsDone(A.HotTub));
        Run(1.2f);
        Assert.False(h.Heating || h.warmCollider.gameObject.activeSelf || h.VfxSteam[0].gameObject.activeSelf);
    }

    [Fact]
    public void FlowerPotGrowsOnce()
    {
        var p = D<FlowerPotDuck>(20);
        p.FirstStage = N("Small", p);
        p.SecondStage = Off(N("Grown", p));
        p.FlowerTrigger = Off(N("FlowerTrigger", p));
        On(p);
        p.GrowUp();
        Assert.True(!p.FirstStage.activeSelf && p.SecondStage.activeSelf && p.FlowerTrigger.activeSelf && p.IsGrown);
        p.SecondStage.SetActive(false);
        p.GrowUp();
        Assert.False(p.SecondStage.activeSelf);
    }

    [Fact]
    public void GhostIsHiddenButShownForScreenshots()
    {
        screenshot shot = Shooter();
        var g = D<GhostDuck>(20);
        MeshRenderer m = Body(g);
        Set(g, "meshRenderer", m);
        On(g);
        Step();
        Assert.False(m.enabled);
        Environment.SetEnvironmentVariable("XDG_PICTURES_DIR", Directory.CreateDirectory(DataPath + "/p").FullName);
        Press(KeyCode.P);
        Assert.True(File.Exists(DataPath + "/p\\Placid Plastic Duck Simulator\\photo1.png"));
        Assert.False(m.enabled);
        shot.DisableDucksAfterScreenShoot = false; // as in the cyborg view
        Press(KeyCode.P);
        Environment.SetEnvironmentVariable("XDG_PICTURES_DIR", null);
        Assert.True(m.enabled);
    }

    [Fact]
    public void GlowDuckGlowsAtNight()
    {
        var g = D<GlowDuck>(20);
        MeshRenderer m = Body(g);
        g.NormalMat = m.material = new Material("n");
        g.GlowMat = new Material("g");
        On(g);
        Step();
        Assert.Same(g.NormalMat, m.sharedMaterial);
        Night(true);
        Step();
        Assert.Same(g.GlowMat, m.sharedMaterial);
        Night(false);
        Step();
        Assert.Same(g.NormalMat, m.sharedMaterial);
    }

    [Fact]
    public void IcedDuckMeltsOnlyInHotWaterAndFalls()
    {
        var i = D<IcedDuck>(20);
        var ice = N<SkinnedMeshRenderer>(i);
        Set(i, "iceCube", ice, "meltTime", 2f);
        var dm = i.GetComponent<DuckManager>();
        dm.NoAction = true;
        GameObject hot = Node("HotWater", null, typeof(HotWaterTrigger));
        Trig(hot, 4).transform.position = new Vector3(30, 0, 0);
        hot.SetActive(true);
        On(i);
        Step();
        Assert.True(i.GetComponent<Rigidbody>().isKinematic && !i.GetComponentInChildren<Suimono.Core.fx_buoyancy>().enabled);
        At(i, 30);
        Run(1);
        Assert.True(i.IsMelting);
        Assert.InRange(ice.GetBlendShapeWeight(1), 45f, 50f);
        Assert.Equal(ice.GetBlendShapeWeight(1) / 2, ice.GetBlendShapeWeight(0), 3);
        At(i, 20);
        Step();
        Assert.False(i.IsMelting);
        At(i, 30);
        Run(1.5f);
        Assert.False(ice.gameObject.activeSelf || i.IsMelting);
        i.Fall();
        Assert.True(!i.GetComponent<Rigidbody>().isKinematic && i.GetComponentInChildren<Suimono.Core.fx_buoyancy>().enabled && !dm.NoAction);
        Assert.Contains(i.gameObject, s.General.Ducks);
        Assert.True(IsDone(A.IceDuck));
    }

    [Fact]
    public void MagnetsAttractOppositePolesAndRepelLikeOnes()
    {
        Magnet M(float x, char sign)
        {
            var d = D<MagnetDuck>(x);
            var m = N("Pole", d, typeof(Magnet)).GetComponent<Magnet>();
            Trig(m.gameObject, 3);
            m.MagneticPoleSign = sign;
            On(d);
            return m;
        }
        Magnet a = M(20, '+'), b = M(22, '-');
        var pull = a.transform.parent.GetComponent<ConstantForce>();
        Step();
        Assert.True(pull.force.x > 19 && b.transform.parent.GetComponent<ConstantForce>().force.x < -19 && IsDone(A.Magnetic));
        b.MagneticPoleSign = '+';
        Step();
        Assert.True(pull.force.x < -19);
        At(b.transform.parent, 40);
        Step();
        Assert.Equal(Vector3.zero, pull.force);
        Assert.Contains("Exit Magnet", Log);
    }

    [Fact]
    public void NinjaHidesShowsOnASpotAndIsSpottedByAClick()
    {
        var n = D<NinjaDuck>(20);
        var dm = n.GetComponent<DuckManager>();
        var rb = n.GetComponent<Rigidbody>();
        MeshRenderer mesh = Body(n);
        GameObject log = Node("Log", null, typeof(MeshRenderer)), spots = Node("NinjaSpots");
        Fx(log.transform);
        Set(n, "meshRend", mesh, "vfxSmoke", Fx(n), "logToSpawn", log.GetComponent<MeshRenderer>(), "ninjaSource", Src(n),
            "appearSound", Clip("a"), "disappearSound", Clip("d"), "randomStartHideTime", Vector2.one, "randomHiddenTime", Vector2.one,
            "randomOnSpotTime", new Vector2(5, 5), "randomWaitingToFloatTime", Vector2.one);
        s.General.AddDuck(dm, "Ninja", false);
        Transform spot = N("Spot", spots.transform).transform;
        spot.position = Aim();
        spots.SetActive(true);
        On(n);
        Run(1.1f);
        Assert.True(!mesh.enabled && dm.CantBeSelected && dm.NoAction && log.activeSelf);
        Assert.True(log.transform.position == new Vector3(20, 0, 0));
        Run(1);
        Assert.True(n.transform.position == spot.position && mesh.enabled && rb.isKinematic);
        Click();
        Assert.Contains("Spotted 0", Log);
        Assert.True(IsDone(A.NinjaSpotted));
        Run(6.4f);
        Assert.True(n.transform.position == new Vector3(20, 0, 0) && mesh.enabled);
        Assert.False(rb.isKinematic || dm.CantBeSelected || dm.NoAction);
    }
}
