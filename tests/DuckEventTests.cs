using System;
using Enviro;
using UnityEngine;
using Xunit;
using static UnityEngine.EngineHost;
using P = PoolScene;

// Duck behaviours 32-47, each on a duck of the pool scene wired as its prefab, then left to the player loop.
public class DuckEventTests : EngineTest
{
    public class Crash : MonoBehaviour, ICrashable { public int N; public void OnCrash() => N++; }

    PoolScene s;
    static GameObject On(GameObject g) { g.SetActive(true); return g; }
    static bool Up(GameObject d, int child) => d.transform.GetChild(child).gameObject.activeSelf;
    static float Head(GameObject d) => d.GetComponent<DuckManager>().HeadBouy.buoyancyStrength;
    static Vector3 Force(Component c) => c.GetComponent<ConstantForce>().relativeForce;
    static Vector2 R(float t) => new Vector2(t, t);
    static T N<T>(GameObject parent, string name = "X") where T : Component => P.Node(name, parent?.transform, typeof(T)).GetComponent<T>();
    static ParticleSystem Fx(GameObject d) => N<ParticleSystem>(d);
    static AudioSource Src(GameObject d, bool loop = false)
    {
        var a = N<AudioSource>(d);
        a.clip = P.Clip("Clip");
        a.loop = loop;
        return a;
    }
    static T Zone<T>(float x) where T : Component
    {
        var z = N<BoxCollider>(null, "Zone");
        z.isTrigger = true;
        z.transform.position = new Vector3(x, 0, 0);
        return z.gameObject.AddComponent<T>();
    }

    // An inactive duck of the base set with extra components and no start push.
    GameObject D(params Type[] extra)
    {
        GameObject d = P.Duck("Duck9Test", typeof(DuckManager), null, s.BaseSet);
        d.GetComponent<DuckManager>().NoRandForceOnStart = true;
        foreach (Type t in extra) d.AddComponent(t);
        return d;
    }

    PropellerDuck Prop(bool hat)
    {
        GameObject d = D(typeof(Animator), typeof(ParticleSystem));
        var p = d.AddComponent<PropellerDuck>();
        p.EffectLasting = 3; p.ForceToApply = 10; p.IsHat = hat; p.RandTimesEvent = R(4); p.RandTimeUnderwater = R(2);
        p.anim = d.GetComponent<Animator>(); p.VfxWater = d.GetComponent<ParticleSystem>();
        P.Set(p, "heliSource", Src(d, true));
        return p;
    }

    [Fact]
    public void PropellerDivesAndBurstsWhileTheHatLifts()
    {
        s = Pool();
        PropellerDuck prop = Prop(false), hat = Prop(true);
        GameObject p = On(prop.gameObject), h = hat.gameObject;
        h.transform.rotation = Quaternion.Euler(30, 0, 0);
        On(h);
        Run(2.1f);
        Assert.True(!Up(p, 2) && Head(p) == 0.0001f && Up(h, 2));
        Run(1.5f);
        Assert.False(Up(p, 6));
        Run(0.5f);
        AudioSource heli = p.transform.GetChild(8).GetComponent<AudioSource>();
        Assert.True(Up(p, 2) && Up(p, 6) && Head(p) == 1 && prop.anim.GetBool("Activate") && prop.VfxWater.isPlaying && heli.isPlaying);
        Assert.Equal((new Vector3(0, 0, 10), new Vector3(0, 10, 0)), (Force(prop), Force(hat)));
        Run(2);
        Assert.False(Up(h, 2) || Up(h, 6));
        Assert.InRange(Mathf.DeltaAngle(h.transform.eulerAngles.x, 0), -1, 1);
        Run(1);
        Assert.False(prop.anim.GetBool("Activate") || prop.VfxWater.isPlaying || heli.isPlaying || Force(prop) != Vector3.zero);
        Assert.True(Up(h, 2) && Up(h, 6));
    }

    [Fact]
    public void LsdinaSwapsThePsichedelicQuackAndOtherNamesRestoreTheFirst()
    {
        s = Pool();
        DuckManager dm = UnityEngine.Object.Instantiate(s.DuckPrefabs["Duck22Psichedelic"]).GetComponent<DuckManager>();
        s.General.AddDuck(dm, dm.duckID);
        Step();
        AudioClip quack = dm.DuckSounds[1];
        DuckUI ui = s.Book.GetUI(dm.duckID);
        ui.OnNameEdited("Bob");
        Assert.Same(quack, dm.DuckSounds[1]);
        ui.OnNameEdited("LSDina");
        Assert.Equal("Trip", dm.DuckSounds[1].name);
        Assert.Equal(Saves.instance.GetDucks().GetDecryptedCode().Substring(0, 2), dm.CustomName);
        ui.OnNameEdited("LSDina");
        ui.OnNameEdited("Bob");
        Assert.Same(quack, dm.DuckSounds[1]);
    }

    [Fact]
    public void RandomDuckPicksANewAnimationSpeedEveryFewSeconds()
    {
        s = Pool();
        GameObject d = D(typeof(Animator));
        d.AddComponent<RandomDuck>().RandomSpeeds = new Vector2(0.5f, 2);
        On(d);
        Step();
        Animator a = d.GetComponent<Animator>();
        float first = a.GetFloat("speed"), wait = d.GetComponent<RandomDuck>().RandTime;
        Assert.InRange(first, 0.5f, 2);
        Assert.InRange(wait, 5, 9);
        Run(wait - 0.1f);
        Assert.Equal(first, a.GetFloat("speed"));
        Run(0.2f);
        Assert.NotEqual(first, a.GetFloat("speed"));
        Assert.InRange(a.GetFloat("speed"), 0.5f, 2);
    }

    [Fact]
    public void SharkSubmergesOnItsHeadThenSurfaces()
    {
        s = Pool();
        GameObject d = D();
        P.Set(d.AddComponent<SharkDuck>(), "loop", true, "randomTimeRange", R(2));
        d.transform.GetChild(6).GetComponent<Suimono.Core.fx_buoyancy>().buoyancyStrength = 2;
        On(d);
        Run(2.1f);
        Assert.True(!Up(d, 2) && !Up(d, 5) && Up(d, 6) && Head(d) == 3);
        Run(2);
        Assert.True(Up(d, 2) && Up(d, 5) && Head(d) == 2);
    }

    [Fact]
    public void SparksRepeatAndDucklingsComeOnlyInASafeZone()
    {
        s = Pool();
        GameObject spark = D(typeof(ParticleSystem)), mom = D(), zone = On(P.Node("SafeZone"));
        var fx = spark.AddComponent<SimpleDuckEffect>();
        fx.Vfx = spark.GetComponent<ParticleSystem>();
        var main = fx.Vfx.main;
        main.loop = false; main.duration = 0.4f; fx.RandTimesEvent = R(1);
        zone.transform.localScale = new Vector3(8, 1, 8);
        GameObject ling = N<SpringJoint>(mom).gameObject;
        ling.SetActive(false);
        mom.transform.position = new Vector3(20, 0, 0);
        mom.GetComponent<Rigidbody>().isKinematic = true;
        var e = mom.AddComponent<SimpleDuckEffect>();
        e.ActivateObj = true; e.RandTimesEvent = R(1); e.TimeDucklings = 2; e.ObjsToActivate = new[] { ling };
        P.Set(e, "safeZones", new[] { zone.transform });
        On(spark); On(mom);
        Run(1.1f);
        Assert.True(fx.Vfx.isPlaying);
        Run(0.5f);
        Assert.False(fx.Vfx.isPlaying || ling.activeSelf);
        Run(0.5f);
        Assert.True(fx.Vfx.isPlaying);
        mom.transform.position = new Vector3(3, 0, 0); // in the zone, but the next try is 20 s after the first
        Run(18.8f);
        Assert.False(ling.activeSelf);
        Run(0.2f);
        Assert.True(ling.activeSelf && ling.transform.parent == mom.transform && AchievementsManager.IsDone(AchievementType.Ducklings));
        Run(2);
        Assert.True(ling.transform.parent == null && !ling.GetComponent<SpringJoint>() && e.Stopped);
    }

    [Fact]
    public void SpyStainsOnceThenChangesMaterialButNotInNoAction()
    {
        s = Pool();
        GameObject d = D(typeof(MeshRenderer));
        var spy = d.AddComponent<SpyDuck>();
        spy.StainVfx = Fx(d); spy.PuffEffect = Fx(d); spy.SecondMat = new Material("Spy"); spy.RandTimesEvent = R(1); spy.EffectLasting = 2;
        DuckManager dm = d.GetComponent<DuckManager>();
        dm.NoAction = true;
        On(d);
        Run(1.5f);
        Assert.False(spy.StainVfx.isPlaying);
        dm.NoAction = false;
        Run(1.1f);
        Assert.True(spy.StainVfx.isPlaying && spy.Happened && !spy.PuffEffect.isPlaying);
        spy.StainVfx.Stop();
        Run(2);
        Assert.True(spy.PuffEffect.isPlaying && d.GetComponent<MeshRenderer>().sharedMaterial == spy.SecondMat);
        Run(3);
        Assert.False(spy.StainVfx.isPlaying);
    }

    [Fact]
    public void SteampunkLitByAFlameJetsForwardThenCanBeLitAgain()
    {
        s = Pool();
        GameObject d = D(typeof(Animator));
        var sp = d.AddComponent<SteamPunkDuck>();
        AudioSource steam = Src(d, true);
        AudioClip end = P.Clip("End");
        Animator anim = d.GetComponent<Animator>();
        sp.VfxFire = Fx(d);
        P.Set(sp, "animator", anim, "steamSource", steam, "steamStartSound", P.Clip("Go"), "steamEndSound", end);
        On(Zone<Flame>(0).gameObject); On(d);
        Step();
        Assert.True(anim.GetBool("isOn") && sp.OnFire);
        Run(2.1f);
        Assert.True(sp.VfxFire.isPlaying && steam.isPlaying && Force(sp) == Vector3.zero);
        Run(2);
        Assert.Equal(new Vector3(0, 0, 30), Force(sp));
        Run(5);
        Assert.True(Force(sp) == Vector3.zero && d.transform.position.z > 100 && steam.lastPlayed == end);
        Assert.False(sp.VfxFire.isPlaying || steam.isPlaying || sp.OnFire || anim.GetBool("isOn"));
        d.GetComponent<DuckManager>().NoAction = true;
        sp.LightFire();
        Assert.False(sp.OnFire);
        d.GetComponent<DuckManager>().NoAction = false;
        sp.LightFire();
        Assert.True(sp.OnFire && anim.GetBool("isOn"));
    }

    [Fact]
    public void UfoAbductsTheUfoDuckOnlyAtNight()
    {
        s = Pool();
        GameObject d = D(typeof(Animator), typeof(MeshRenderer));
        var u = d.AddComponent<UfoDuck>();
        u.TimeEvent = 1; u.ForceToApply = 5; u.FadeMat = new Material("Fade");
        On(d);
        Run(1.5f);
        Assert.False(s.Ufo.activeSelf || u.EventStarted);
        EnviroManager.instance.Time.hours = 22;
        Run(1);
        Assert.True(u.EventStarted && s.Ufo.activeSelf && s.Ufo.GetComponent<UfoManager>().DuckTarget == d);
        Run(2);
        Assert.Equal(new Vector3(0, 5, 0), Force(u));
        Assert.True(d.GetComponent<MeshRenderer>().sharedMaterial == u.FadeMat && d.transform.position.y > 1);
        Assert.Equal(new[] { "Activate" }, d.GetComponent<Animator>().triggersSet);
        Run(6);
        Assert.False(s.Ufo.activeSelf);
    }

    [Fact]
    public void PiercingDuckPiercesAFlamingoOnce()
    {
        s = Pool();
        GameObject flam = P.Node("Flamingo", null, typeof(Animator), typeof(AudioSource), typeof(FlamingoManager));
        flam.GetComponent<AudioSource>().clip = P.Clip("Pop");
        var body = N<BoxCollider>(flam);
        body.tag = "flamingo";
        body.isTrigger = true;
        flam.transform.position = new Vector3(10, 0, 0);
        GameObject d = D(typeof(PiercingDuck));
        On(flam); On(d);
        Step();
        var fm = flam.GetComponent<FlamingoManager>();
        Assert.False(fm.Pierced);
        for (int i = 0; i < 2; i++)
        {
            d.transform.position = flam.transform.position;
            Step();
            d.transform.position = Vector3.zero;
            Step();
        }
        Assert.True(fm.Pierced && AchievementsManager.IsDone(AchievementType.Flamingo));
        Assert.Equal(new[] { "pierce" }, flam.GetComponent<Animator>().triggersSet);
    }

    [Fact]
    public void SinkingDuckOpensItsHullColliderAfterTouchingWater()
    {
        s = Pool();
        var sink = N<SinkingDucks>(null);
        sink.gameObject.AddComponent<BoxCollider>();
        P.Node("Model", sink.transform);
        var hull = N<BoxCollider>(sink.gameObject);
        hull.enabled = false;
        sink.transform.position = new Vector3(0, 10, 0);
        On(sink.gameObject);
        Run(1);
        sink.transform.position = Vector3.zero;
        Run(0.4f);
        Assert.False(hull.enabled);
        Run(0.2f);
        Assert.True(hull.enabled);
    }

    [Fact]
    public void StayUpTriggersSetTheDuckAndTheIcePoolLevelsAStayUpComponent()
    {
        s = Pool();
        GameObject d = On(D());
        d.transform.rotation = Quaternion.Euler(0, 45, 40);
        var zones = new[] { Zone<ForceStayUpTrigger>(30), Zone<ForceStayUpTrigger>(60) };
        zones[0].Enable = true;
        foreach (var z in zones) On(z.gameObject);
        d.transform.position = zones[0].transform.position;
        Run(2);
        DuckManager dm = d.GetComponent<DuckManager>();
        Assert.True(dm.ForceStayUp);
        Assert.InRange(Mathf.DeltaAngle(d.transform.eulerAngles.z, 0), -0.5f, 0.5f);
        Assert.Equal(45, d.transform.eulerAngles.y, 1);
        d.transform.position = zones[1].transform.position;
        Step();
        Assert.False(dm.ForceStayUp);

        var ball = N<ForceStayUpComponent>(null, "Ball");
        ball.gameObject.AddComponent<BoxCollider>();
        ball.tag = "duck";
        ball.transform.rotation = Quaternion.Euler(40, 0, 0);
        ball.transform.position = new Vector3(-30, 0, 0);
        IcePool ice = Zone<IcePool>(-60);
        On(ball.gameObject); On(ice.gameObject);
        Run(1);
        Assert.Equal(40, ball.transform.eulerAngles.x, 1);
        ball.transform.position = ice.transform.position;
        Run(2);
        Assert.True(ball.ForceStayUp);
        Assert.InRange(Mathf.DeltaAngle(ball.transform.eulerAngles.x, 0), -0.5f, 0.5f);
    }

    [Fact]
    public void TimedBombHidesBlastsPushesAndCrashesAroundItThenGoes()
    {
        s = Pool();
        GameObject suimono = P.Node("SUIMONO_Module");
        P.Node("ExplosionSplash(Clone)", P.Node("_particle_effects", suimono.transform).transform, typeof(ParticleSystem));
        GameObject bomb = P.Node("Bomb", null, typeof(TimedBomb)), model = P.Node("Model", bomb.transform);
        AudioSource tick = Src(bomb, true);
        ParticleSystem blast = Fx(bomb);
        P.Set(bomb.GetComponent<TimedBomb>(), "randomTimeRange", R(1), "explosionRadius", 5f, "explosionForce", 10f, "bombFX", blast, "bombSource", tick);
        bomb.transform.position = new Vector3(5, 0, 5);
        GameObject near = D(typeof(Crash)), far = D(typeof(Crash));
        near.transform.position = new Vector3(7, 0, 5);
        far.transform.position = new Vector3(15, 0, 5);
        foreach (GameObject g in new[] { suimono, bomb, near, far }) On(g);
        Step();
        Assert.True(tick.isPlaying);
        Run(1.1f);
        GameObject splash = GameObject.Find("ExplosionSplash(Clone)(Clone)");
        Assert.True(!model.activeSelf && blast.isPlaying && splash.GetComponent<ParticleSystem>().isPlaying);
        Assert.Equal(bomb.transform.position, splash.transform.position);
        Assert.True(near.GetComponent<Rigidbody>().velocity.x > 1 && far.GetComponent<Rigidbody>().velocity == Vector3.zero);
        Assert.Equal((1, 0), (near.GetComponent<Crash>().N, far.GetComponent<Crash>().N));
        Run(3);
        Assert.True(bomb == null);
    }

    [Fact]
    public void DroneBringsItsDucksOneByOneThenStops()
    {
        s = Pool();
        var td = N<TimedDrone>(null, "Drone");
        var ic = N<ICDrone>(td.gameObject, "Body");
        ic.gameObject.SetActive(false);
        Transform load = P.Node("Ducks", ic.transform).transform;
        for (int i = 0; i < 2; i++)
        {
            GameObject d = P.Duck("DuckD" + i, typeof(DuckManager), load, s.BaseSet);
            d.GetComponent<Rigidbody>().isKinematic = true;
            d.SetActive(false);
        }
        P.Set(td, "loop", true, "randomTimeRange", R(1));
        P.Set(ic, "generalManager", s.General, "timedDrone", td);
        On(td.gameObject);
        for (int n = 2; n <= 3; n++)
        {
            Run(1.1f);
            Assert.True(ic.gameObject.activeSelf);
            DuckManager carried = load.GetComponentInChildren<DuckManager>();
            ic.SpawnDuck();
            Assert.True(carried.transform.parent == null && !carried.GetComponent<Rigidbody>().isKinematic);
            Assert.Contains(carried.gameObject, s.General.Ducks);
            Assert.Equal(n.ToString(), s.Counter.text);
            ic.OnAnimationEnd();
            Assert.False(ic.gameObject.activeSelf);
        }
        Run(2);
        Assert.False(ic.gameObject.activeSelf);
    }

    [Fact]
    public void MatrioskaSpawnsItsSmallerDuckOnceNoActionIsOver()
    {
        s = Pool();
        GameObject m = D(), mini = P.Duck("Duck9Mini", typeof(DuckManager), m.transform, s.BaseSet);
        mini.SetActive(false);
        AudioSource pop = Src(m);
        P.Set(m.AddComponent<TimedMatrioskaDuck>(), "randomTimeRange", R(1), "minionToSpawn", mini, "popAudio", pop);
        m.GetComponent<DuckManager>().NoAction = true;
        On(m);
        Run(1.5f);
        Assert.False(mini.activeSelf);
        m.GetComponent<DuckManager>().NoAction = false;
        Step();
        Assert.True(mini.activeSelf && mini.transform.parent == null && pop.isPlaying);
        Assert.Contains(mini, s.General.Ducks);
        Assert.Equal("2", s.Counter.text);
        Assert.Contains("Duck9Mini", Saves.instance.GetDucks().ducksFound);
    }

    [Fact]
    public void TimedSpawnItemLaunchesACopyFromItsPoint()
    {
        s = Pool();
        GameObject d = D();
        Transform point = P.Node("Point", d.transform).transform;
        point.localPosition = new Vector3(0, 1, 0);
        point.localRotation = Quaternion.Euler(0, 90, 0);
        P.Set(d.AddComponent<TimedSpawnItem>(), "randomTimeRange", R(1), "itemToSpawn", N<Rigidbody>(s.Prefabs, "Egg").gameObject,
            "spawnPoint", point, "spawnForce", 4f);
        d.transform.position = new Vector3(5, 0, 0);
        On(d);
        Run(0.9f);
        Assert.Null(GameObject.Find("Egg(Clone)"));
        Run(0.2f);
        GameObject egg = GameObject.Find("Egg(Clone)");
        Vector3 v = egg.GetComponent<Rigidbody>().velocity, at = egg.transform.position;
        Assert.Equal((4, 0), (Math.Round(v.x, 3), Math.Round(v.z, 3)));
        Assert.True(at.x > 5 && at.x < 5.5f && Math.Abs(at.y - 1) < 1e-4);
    }

    [Fact]
    public void YattaOpensItsDoorThenDropsTheItemOnTheAnimationEvent()
    {
        s = Pool();
        GameObject d = D(typeof(Animator));
        var item = N<Rigidbody>(s.Prefabs, "Gift");
        item.isKinematic = true;
        Transform point = P.Node("Door", d.transform).transform;
        point.localPosition = new Vector3(0, 0, 1);
        AudioSource src = Src(d);
        AudioClip drop = P.Clip("Drop");
        var y = d.AddComponent<TimedYatta>();
        P.Set(y, "randomTimeRange", R(1), "itemToSpawn", item.gameObject, "spawnPoint", point, "spawnForce", 3f,
            "dm", d.GetComponent<DuckManager>(), "yattaSource", src, "yattaDropSound", drop);
        On(d);
        Run(1.1f);
        Assert.Equal(new[] { "openYattaDoor" }, d.GetComponent<Animator>().triggersSet);
        Assert.True(src.isPlaying && GameObject.Find("Gift(Clone)") == null);
        y.SpawnItem();
        var gift = GameObject.Find("Gift(Clone)").GetComponent<Rigidbody>();
        Assert.True(gift.transform.parent == null && !gift.isKinematic && src.lastPlayed == drop);
        Step();
        Assert.Equal(3, gift.velocity.z, 3);
    }

    [Fact]
    public void DuckKingEmergesOncePlayTimePassesTheStoredThreshold()
    {
        var mgr = N<DuckKingMgr>(null);
        GameObject king = P.Node("DuckKing", mgr.transform);
        king.SetActive(false);
        P.Set(mgr, "loop", true, "randomTimeRange", R(1));
        On(mgr.gameObject);
        Run(2);
        Assert.Equal(1800, PlayerPrefs.GetInt("nextDKspawn"));
        PlayerPrefs.SetInt("nextDKspawn", 0);
        Run(57.5f);
        Assert.False(king.activeSelf);
        Run(1.6f);
        Assert.True(king.activeSelf);
        Assert.Equal(1801, PlayerPrefs.GetInt("nextDKspawn"));
    }
}
