/*
 * Tests more duck behaviours by assembling ducks of the pool scene's base set with the extra
 * components each needs, assigning fields directly or through P.Set, and letting EngineHost's Run
 * and Step advance the player loop. Timed ranges come from R with equal bounds, so each event
 * fires at a known second, and tests check just before and after it. Crash is a minimal ICrashable
 * that counts its calls, used to tell which ducks a blast reached. Objects are wired while
 * inactive and started with On.
 */
using System;
using UnityEngine;
using Xunit;
using static Xunit.Assert;
using static UnityEngine.EngineHost;
using P = PoolScene;

// Duck behaviours on ducks of the pool scene wired as their prefabs, left to the player loop.
public class DuckEventTests : EngineTest
{
    public class Crash : MonoBehaviour, ICrashable { public int N; public void OnCrash() => N++; }

    readonly PoolScene s;
    public DuckEventTests() => s = Pool();

    static GameObject On(GameObject g) { g.SetActive(true); return g; }
    /// <summary>
    /// Tests rely on the base set's fixed child positions, such as 2, 5 and 6.
    /// </summary>
    static bool Up(GameObject d, int child) => d.transform.GetChild(child).gameObject.activeSelf;
    static T G<T>(GameObject g) => g.GetComponent<T>();
    static DuckManager M(GameObject d) => d.GetComponent<DuckManager>();
    /// <summary>
    /// The tests compare this buoyancy with 0.0001, 1 and 3 to tell diving from floating.
    /// </summary>
    static float Head(GameObject d) => M(d).HeadBuoy.buoyancyStrength;
    static Vector3 Force(Component c) => c.GetComponent<ConstantForce>().relativeForce;
    static Vector3 X(float x, float y = 0) => new Vector3(x, y, 0);
    /// <summary>
    /// With equal bounds, a random pick from the range can only be t.
    /// </summary>
    static Vector2 R(float t) => new Vector2(t, t);
    /// <summary>
    /// parent may be null, giving a root node; ?. passes null instead of reading a transform.
    /// </summary>
    static T N<T>(GameObject parent, string name = "X") where T : Component => P.Node(name, parent?.transform, typeof(T)).GetComponent<T>();
    static ParticleSystem Fx(GameObject d) => N<ParticleSystem>(d);
    static AudioSource Src(GameObject d, bool loop = false) { var a = N<AudioSource>(d); a.clip = P.Clip("Clip"); a.loop = loop; return a; }
    static T Zone<T>(float x) where T : Component
    {
        var z = N<BoxCollider>(null, "Zone");
        z.isTrigger = true; z.transform.position = X(x);
        return z.gameObject.AddComponent<T>();
    }

    // An inactive duck of the base set with extra components and no start push.
    GameObject D(params Type[] extra)
    {
        GameObject d = P.Duck("Duck9Test", typeof(DuckManager), null, s.BaseSet);
        M(d).NoRandForceOnStart = true;
        // Extra components are added while the duck is inactive, so their start-up code waits for
        // On.
        foreach (Type t in extra) d.AddComponent(t);
        return d;
    }

    PropellerDuck Prop(bool hat)
    {
        // The Animator and ParticleSystem on the root serve as anim and VfxWater.
        GameObject d = D(typeof(Animator), typeof(ParticleSystem));
        var p = d.AddComponent<PropellerDuck>();
        // These give the timeline the test checks: a dive at 2 s, a burst at 4 s, and an end at 7
        // s after EffectLasting 3.
        p.EffectLasting = 3; p.ForceToApply = 10; p.IsHat = hat; p.RandTimesEvent = R(4); p.RandTimeUnderwater = R(2);
        p.anim = G<Animator>(d); p.VfxWater = G<ParticleSystem>(d);
        P.Set(p, "heliSource", Src(d, true));
        return p;
    }

    [Fact]
    public void PropellerDivesAndBurstsWhileTheHatLifts()
    {
        PropellerDuck prop = Prop(false), hat = Prop(true);
        GameObject p = On(prop.gameObject), h = On(hat.gameObject);
        // At 2.1 s the propeller has dived, with child 2 off and head buoyancy near zero, while
        // the hat keeps child 2.
        Run(2.1f); True(!Up(p, 2) && Head(p) == 0.0001f && Up(h, 2));
        Run(1.5f); False(Up(p, 6));
        // The heli source, the child Prop added last, sits at index 8. At 4.1 s both ducks burst
        // with ForceToApply 10, the propeller along z and the hat upward.
        Run(0.5f); AudioSource heli = p.transform.GetChild(8).GetComponent<AudioSource>();
        True(Up(p, 2) && Up(p, 6) && Head(p) == 1 && prop.anim.GetBool("Activate") && prop.VfxWater.isPlaying && heli.isPlaying);
        Equal((new Vector3(0, 0, 10), new Vector3(0, 10, 0)), (Force(prop), Force(hat)));
        // At 6.1 s the hat's children 2 and 6 are off. By 7.1 s the propeller has stopped and the
        // hat's children are back.
        Run(2); False(Up(h, 2) || Up(h, 6));
        Run(1); False(prop.anim.GetBool("Activate") || prop.VfxWater.isPlaying || heli.isPlaying || Force(prop) != Vector3.zero);
        True(Up(h, 2) && Up(h, 6));
    }

    [Fact]
    public void LsdinaSwapsThePsichedelicQuackAndOtherNamesRestoreTheFirst()
    {
        // The real prefab supplies DuckSounds and the book's UI entry; quack is clip 1 before any
        // rename.
        DuckManager dm = M(UnityEngine.Object.Instantiate(s.DuckPrefabs["Duck22Psichedelic"]));
        s.General.AddDuck(dm, dm.duckID); Step();
        AudioClip quack = dm.DuckSounds[1];
        DuckUI ui = s.Book.GetUI(dm.duckID);
        // Another name leaves clip 1 alone, and LSDina swaps in Trip. LSDina twice and then
        // another name must bring back the first clip, not Trip.
        ui.OnNameEdited("Bob"); Same(quack, dm.DuckSounds[1]);
        ui.OnNameEdited("LSDina"); Equal("Trip", dm.DuckSounds[1].name);
        ui.OnNameEdited("LSDina");
        ui.OnNameEdited("Bob"); Same(quack, dm.DuckSounds[1]);
    }

    [Fact]
    public void RandomDuckPicksANewAnimationSpeedEveryFewSeconds()
    {
        GameObject d = D(typeof(Animator));
        // The animator's speed must lie in 0.5..2. RandTime is read after the first Step and must
        // lie in 5..9 s.
        d.AddComponent<RandomDuck>().RandomSpeeds = new Vector2(0.5f, 2);
        On(d); Step();
        Animator a = G<Animator>(d); float first = a.GetFloat("speed"), wait = G<RandomDuck>(d).RandTime;
        True(first >= 0.5f && first <= 2 && wait >= 5 && wait <= 9);
        // Just before RandTime the speed is unchanged; just after it a new one has been drawn.
        Run(wait - 0.1f); Equal(first, a.GetFloat("speed"));
        Run(0.2f); NotEqual(first, a.GetFloat("speed"));
    }

    [Fact]
    public void SharkSubmergesOnItsHeadThenSurfaces()
    {
        GameObject d = D();
        // With loop and a 2 s range, the shark is under at 2.1 s, with children 2 and 5 off, 6 on
        // and head buoyancy 3. It is back up 2 s later.
        On(P.Set(d.AddComponent<SharkDuck>(), "loop", true, "randomTimeRange", R(2)).gameObject);
        Run(2.1f); True(!Up(d, 2) && !Up(d, 5) && Up(d, 6) && Head(d) == 3);
        Run(2); True(Up(d, 2) && Up(d, 5) && Head(d) == 1);
    }

    [Fact]
    public void SparksPlayAndDucklingsComeOnlyInASafeZone()
    {
        GameObject spark = D(typeof(ParticleSystem)), mom = D(), zone = On(P.Node("SafeZone"));
        var fx = spark.AddComponent<SimpleDuckEffect>();
        fx.Vfx = G<ParticleSystem>(spark); fx.RandTimesEvent = R(1);
        // The zone is only a scaled transform around the origin, with x 3 inside it and x 20
        // outside.
        zone.transform.localScale = new Vector3(8, 1, 8);
        GameObject ling = N<SpringJoint>(mom).gameObject;
        ling.SetActive(false); mom.transform.position = X(20); G<Rigidbody>(mom).isKinematic = true;
        var e = mom.AddComponent<SimpleDuckEffect>();
        // TimeDucklings 2 is how long the duckling stays attached: 2 s after it appears, its joint
        // is gone and it has no parent.
        e.ActivateObj = true; e.RandTimesEvent = R(1); e.TimeDucklings = 2; e.ObjsToActivate = new[] { ling };
        P.Set(e, "safeZones", new[] { zone.transform });
        On(spark); On(mom);
        // Both effects fire at 1 s. The mom at x 20 is outside the zone, so her duckling stays
        // off.
        Run(0.9f); False(fx.Vfx.isPlaying);
        Run(1.2f); True(fx.Vfx.isPlaying && !ling.activeSelf);
        mom.transform.position = X(3); // in the zone, but the next try is 20 s after the first
        // This reaches 20.9 s, just before the retry at 21 s (1 + 20).
        Run(18.8f); False(ling.activeSelf);
        Run(0.2f); True(ling.activeSelf && ling.transform.parent == mom.transform && AchievementsManager.IsDone(AchievementType.Ducklings));
        Run(2); True(ling.transform.parent == null && !G<SpringJoint>(ling) && e.Stopped);
    }

    [Fact]
    public void SpyStainsOnceThenChangesMaterialButNotInNoAction()
    {
        GameObject d = D(typeof(MeshRenderer));
        var spy = d.AddComponent<SpyDuck>();
        spy.StainVfx = Fx(d); spy.PuffEffect = Fx(d); spy.SecondMat = new Material("Spy"); spy.RandTimesEvent = R(1); spy.EffectLasting = 2;
        // NoAction holds the duck through its 1 s event, so nothing has played by 1.5 s.
        M(d).NoAction = true; On(d);
        Run(1.5f); False(spy.StainVfx.isPlaying);
        // Once NoAction is cleared, the stain plays within 1.1 s.
        M(d).NoAction = false; Run(1.1f); True(spy.StainVfx.isPlaying && spy.Happened && !spy.PuffEffect.isPlaying);
        // The stain is stopped by hand. After EffectLasting 2, the puff plays and the root
        // MeshRenderer has SecondMat.
        spy.StainVfx.Stop(); Run(2); True(spy.PuffEffect.isPlaying && G<MeshRenderer>(d).sharedMaterial == spy.SecondMat);
        // The stain does not come back after 3 more seconds.
        Run(3); False(spy.StainVfx.isPlaying);
    }

    [Fact]
    public void SteampunkLitByAFlameJetsForwardThenCanBeLitAgain()
    {
        GameObject d = D(typeof(Animator));
        var sp = d.AddComponent<SteamPunkDuck>();
        AudioSource steam = Src(d, true); AudioClip end = P.Clip("End");
        Animator anim = G<Animator>(d);
        sp.VfxFire = Fx(d);
        P.Set(sp, "animator", anim, "steamSource", steam, "steamStartSound", P.Clip("Go"), "steamEndSound", end);
        // The Flame zone at the origin must overlap the duck on the first Step for the duck to be
        // lit.
        On(Zone<Flame>(0).gameObject); On(d);
        Step(); True(anim.GetBool("isOn") && sp.OnFire);
        // At 2.1 s the fire and steam are on but there is no push yet. At 4.1 s the push is 30
        // along z, and by 9.1 s it has ended with steamEndSound.
        Run(2.1f); True(sp.VfxFire.isPlaying && steam.isPlaying && Force(sp) == Vector3.zero);
        Run(2); Equal(new Vector3(0, 0, 30), Force(sp));
        Run(5); True(Force(sp) == Vector3.zero && steam.lastPlayed == end);
        False(sp.VfxFire.isPlaying || steam.isPlaying || sp.OnFire || anim.GetBool("isOn"));
        // With NoAction set, LightFire does nothing. Once it is cleared, the duck can be lit
        // again.
        M(d).NoAction = true; sp.LightFire(); False(sp.OnFire);
        M(d).NoAction = false; sp.LightFire(); True(sp.OnFire && anim.GetBool("isOn"));
    }

    [Fact]
    public void SinkingDuckOpensItsHullColliderAfterTouchingWater()
    {
        // The hull collider starts disabled and must turn on between 0.4 and 0.6 s after
        // activation.
        var sink = N<SinkingDucks>(null);
        sink.gameObject.AddComponent<BoxCollider>(); sink.gameObject.AddComponent<Rigidbody>(); // a duck's body
        P.Node("Model", sink.transform);
        var hull = N<BoxCollider>(sink.gameObject); hull.enabled = false;
        On(sink.gameObject);
        Run(0.4f); False(hull.enabled);
        Run(0.2f); True(hull.enabled);
    }

    [Fact]
    public void StayUpTriggersSetTheDuckAndTheIcePoolLevelsAStayUpComponent()
    {
        GameObject d = On(D());
        // The duck is tilted 40° about z, so levelling shows as z returning to 0.
        d.transform.rotation = Quaternion.Euler(0, 45, 40);
        var zone = Zone<ForceStayUpTrigger>(30);
        // Only the zone at 30 has Enable set; entering the zone at 60 clears ForceStayUp.
        zone.Enable = true;
        On(zone.gameObject); On(Zone<ForceStayUpTrigger>(60).gameObject);
        d.transform.position = X(30);
        Run(2); True(M(d).ForceStayUp);
        // DeltaAngle wraps, so a z of 359.8 counts as -0.2 and passes.
        InRange(Mathf.DeltaAngle(d.transform.eulerAngles.z, 0), -0.5f, 0.5f);
        d.transform.position = X(60);
        Step(); False(M(d).ForceStayUp);

        var ball = N<ForceStayUpComponent>(null, "Ball");
        ball.gameObject.AddComponent<BoxCollider>(); ball.gameObject.AddComponent<Rigidbody>();
        // The ball has no DuckManager, only the tag duck and a ForceStayUpComponent. The IcePool
        // zone at -60 sets its flag and levels its 40° pitch on x.
        ball.tag = "duck"; ball.transform.rotation = Quaternion.Euler(40, 0, 0);
        ball.transform.position = X(-60);
        On(ball.gameObject); On(Zone<IcePool>(-60).gameObject);
        Run(2); True(ball.ForceStayUp);
        InRange(Mathf.DeltaAngle(ball.transform.eulerAngles.x, 0), -0.5f, 0.5f);
    }

    [Fact]
    public void TimedBombHidesBlastsPushesAndCrashesAroundItThenGoes()
    {
        GameObject suimono = P.Node("SUIMONO_Module");
        P.Node("ExplosionSplash(Clone)", P.Node("_particle_effects", suimono.transform).transform, typeof(ParticleSystem));
        GameObject bomb = P.Node("Bomb", null, typeof(TimedBomb)), model = P.Node("Model", bomb.transform);
        AudioSource tick = Src(bomb, true); ParticleSystem blast = Fx(bomb);
        P.Set(G<TimedBomb>(bomb), "randomTimeRange", R(1), "explosionRadius", 5f, "explosionForce", 10f, "bombFX", blast, "bombSource", tick);
        bomb.transform.position = X(5);
        GameObject near = D(typeof(Crash)), far = D(typeof(Crash));
        // With explosionRadius 5 around x 5, near at 7 is inside and far at 15 is outside.
        near.transform.position = X(7); far.transform.position = X(15);
        foreach (GameObject g in new[] { suimono, bomb, near, far }) On(g);
        Run(1.1f);
        // Instantiating the node already named ExplosionSplash(Clone) appends another (Clone),
        // which gives the name looked up here.
        GameObject splash = GameObject.Find("ExplosionSplash(Clone)(Clone)");
        True(!model.activeSelf && blast.isPlaying && G<ParticleSystem>(splash).isPlaying && splash.transform.position == X(5));
        // Only near is pushed away along +x and crashed exactly once.
        True(G<Rigidbody>(near).velocity.x > 1 && G<Rigidbody>(far).velocity == Vector3.zero);
        Equal((1, 0), (G<Crash>(near).N, G<Crash>(far).N));
        // Within 3 more seconds the bomb has destroyed itself, which the null check sees through
        // UnityEngine.Object equality.
        Run(3); True(bomb == null);
    }

    [Fact]
    public void DroneBringsItsDucksOneByOneThenStops()
    {
        var td = N<TimedDrone>(null, "Drone");
        var ic = N<ICDrone>(td.gameObject, "Body");
        GameObject drone = ic.gameObject;
        // The drone body starts inactive, and the timer on its parent shows it.
        drone.SetActive(false);
        Transform load = P.Node("Ducks", ic.transform).transform;
        for (int i = 0; i < 2; i++)
        {
            // Two kinematic, inactive ducks make up the load; each trip takes the first one found
            // under it.
            GameObject d = P.Duck("DuckD" + i, typeof(DuckManager), load, s.BaseSet);
            G<Rigidbody>(d).isKinematic = true; d.SetActive(false);
        }
        P.Set(td, "loop", true, "randomTimeRange", R(1)); P.Set(ic, "generalManager", s.General, "timedDrone", td); On(td.gameObject);
        for (int n = 2; n <= 3; n++)
        {
            // Each trip comes 1.1 s after the last. An index + 1 equal to n means one duck was
            // listed before the first delivery.
            Run(1.1f); True(drone.activeSelf);
            DuckManager carried = load.GetComponentInChildren<DuckManager>();
            // SpawnDuck and OnAnimationEnd are called directly. OnAnimationEnd hides the drone
            // until the next timer.
            ic.SpawnDuck();
            True(carried.transform.parent == null && !carried.GetComponent<Rigidbody>().isKinematic);
            Equal((n, n.ToString()), (s.General.Ducks.IndexOf(carried.gameObject) + 1, s.Counter.text));
            ic.OnAnimationEnd(); False(drone.activeSelf);
        }
        // With the load empty, the timer does not bring the drone back.
        Run(2); False(drone.activeSelf);
    }

    [Fact]
    public void MatrioskaSpawnsItsSmallerDuckOnceNoActionIsOver()
    {
        // The minion is an inactive child of the matrioska until it is spawned.
        GameObject m = D(), mini = P.Duck("Duck9Mini", typeof(DuckManager), m.transform, s.BaseSet);
        mini.SetActive(false); AudioSource pop = Src(m);
        P.Set(m.AddComponent<TimedMatrioskaDuck>(), "randomTimeRange", R(1), "minionToSpawn", mini, "popAudio", pop);
        M(m).NoAction = true; On(m);
        // NoAction holds the spawn past the 1 s timer; it happens on the first Step after NoAction
        // clears, and the mini becomes Ducks[1].
        Run(1.5f); False(mini.activeSelf);
        M(m).NoAction = false; Step(); True(mini.activeSelf && mini.transform.parent == null && pop.isPlaying);
        Equal((1, "2"), (s.General.Ducks.IndexOf(mini), s.Counter.text));
    }

    [Fact]
    public void TimedSpawnItemLaunchesACopyFromItsPoint()
    {
        GameObject d = D();
        Transform point = P.Node("Point", d.transform).transform;
        // The point is 1 above the duck and turned 90° about y, so its forward is +x: the egg
        // flies along x at spawnForce 4, with no z.
        point.localPosition = X(0, 1); point.localRotation = Quaternion.Euler(0, 90, 0);
        P.Set(d.AddComponent<TimedSpawnItem>(), "randomTimeRange", R(1), "itemToSpawn", N<Rigidbody>(s.Prefabs, "Egg").gameObject,
            "spawnPoint", point, "spawnForce", 4f);
        d.transform.position = X(5); On(d);
        Run(1.1f);
        GameObject egg = GameObject.Find("Egg(Clone)");
        Vector3 v = G<Rigidbody>(egg).velocity, at = egg.transform.position;
        Equal((4, 0), (Math.Round(v.x, 3), Math.Round(v.z, 3)));
        // The egg starts at the point's height of 1 and has moved past x 5.
        True(at.x > 5 && Math.Abs(at.y - 1) < 1e-4);
    }

    [Fact]
    public void YattaOpensItsDoorThenDropsTheItemOnTheAnimationEvent()
    {
        GameObject d = D(typeof(Animator));
        var item = N<Rigidbody>(s.Prefabs, "Gift"); item.isKinematic = true;
        Transform point = P.Node("Door", d.transform).transform;
        point.localPosition = new Vector3(0, 0, 1);
        AudioSource src = Src(d); AudioClip drop = P.Clip("Drop");
        var y = d.AddComponent<TimedYatta>();
        P.Set(y, "randomTimeRange", R(1), "itemToSpawn", item.gameObject, "spawnPoint", point, "spawnForce", 3f,
            "dm", M(d), "yattaSource", src, "yattaDropSound", drop);
        On(d);
        Run(1.1f);
        // At the timer only the door trigger is set. The item waits for SpawnItem, which the test
        // calls directly.
        Equal(new[] { "openYattaDoor" }, G<Animator>(d).triggersSet);
        Null(GameObject.Find("Gift(Clone)"));
        y.SpawnItem();
        var gift = GameObject.Find("Gift(Clone)").GetComponent<Rigidbody>();
        True(gift.transform.parent == null && !gift.isKinematic && src.lastPlayed == drop);
        // After one Step the gift moves at spawnForce 3 along z, the door point's forward.
        Step(); Equal(3, gift.velocity.z, 3);
    }

    [Fact]
    public void DuckKingEmergesOncePlayTimePassesTheStoredThreshold()
    {
        var mgr = N<DuckKingMgr>(null);
        GameObject king = P.Node("DuckKing", mgr.transform); king.SetActive(false);
        P.Set(mgr, "loop", true, "randomTimeRange", R(1)); On(mgr.gameObject);
        // By 2 s the manager has stored 1800.
        Run(2); Equal(1800, PlayerPrefs.GetInt("nextDKspawn"));
        PlayerPrefs.SetInt("nextDKspawn", 0); // as an earlier session would have stored it
        // At 59.5 s the king is still hidden; by 61.1 s it has emerged, and the stored value reads
        // 1801.
        Run(57.5f); False(king.activeSelf);
        Run(1.6f); True(king.activeSelf);
        Equal(1801, PlayerPrefs.GetInt("nextDKspawn"));
    }
}
