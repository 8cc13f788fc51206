/*
 * Checks scene systems driven by time, weather and contact. These are EnvEventsManager's night
 * lights and material swaps, falling stars, daytime random events and the hot air balloon, the UFO
 * that lifts the alien duck, and cloud colours by hour. Further tests cover Enviro audio routing,
 * fire flicker, the flamingo, curtains, trigger zones and saved collection pictures. Hour writes
 * the Enviro time singleton and steps, so hour-bound managers react before the next assertion.
 * Body keeps every zone and mover apart until Into moves a mover onto a zone and steps, so each
 * contact happens on a known frame.
 */
using System.Collections.Generic;
using System.Linq;
using Enviro;
using Suimono.Core;
using UnityEngine;
using Xunit;
using static PoolScene;

public class PoolEnvironmentTests : EngineTest
{
    /// <summary>
    /// Activates and returns the object, so creation and activation fit in one expression.
    /// </summary>
    static GameObject On(GameObject go) { go.SetActive(true); return go; }
    static EnvEventsManager Events(PoolScene s) => s.GeneralObject.GetComponent<EnvEventsManager>();
    static GameObject[] Lights(PoolScene s) => Events(s).PoolLights;
    static void Hour(int h) { EnviroManager.instance.Time.hours = h; EngineHost.Step(); }

    [Fact]
    public void NightLightsThePoolOneByOneAndSwapsMaterials()
    {
        PoolScene s = Build();
        Material day = new Material("Day"), night = new Material("Night");
        var lamp = Node("Lamp", null, typeof(MeshRenderer)).GetComponent<MeshRenderer>();
        lamp.sharedMaterials = new[] { new Material("Body"), day };
        GameObject tube = Node("Tube", null, typeof(MeshRenderer));
        // The lamp's material slot 1, given by NumMat, changes between the day and night entries,
        // and the tube's shared material follows TubeMats.
        Set(Events(s), "LightObjs", new[] { new EmissiveObj { meshObj = lamp, objMats = new[] { day, night }, NumMat = 1 } },
            "TubeObj", tube, "TubeMats", new[] { day, night });
        EngineHost.Step();
        // At hour 22 only the first of three pool lights is on; the others follow about every 0.25
        // s.
        Hour(22);
        Assert.Equal(new[] { true, false, false }, Lights(s).Select(l => l.activeSelf));
        EngineHost.Run(0.26f);
        Assert.Equal(new[] { true, true, false }, Lights(s).Select(l => l.activeSelf));
        EngineHost.Run(0.25f);
        Assert.All(Lights(s), l => Assert.True(l.activeSelf));
        Assert.Same(night, lamp.sharedMaterials[1]);
        // Only the first word of slot 0's name is compared, so a copy of the Body material with a
        // suffixed name also passes.
        Assert.Equal("Body", lamp.sharedMaterials[0].name.Split(' ')[0]);
        Assert.Same(night, tube.GetComponent<MeshRenderer>().sharedMaterial);

        // At hour 7 the lights go out from the first onward, all are off within 0.6 s, and the day
        // materials come back.
        Hour(7);
        Assert.Equal(new[] { false, true, true }, Lights(s).Select(l => l.activeSelf));
        EngineHost.Run(0.6f);
        Assert.All(Lights(s), l => Assert.False(l.activeSelf));
        Assert.Same(day, lamp.sharedMaterials[1]);
        Assert.Same(day, tube.GetComponent<MeshRenderer>().sharedMaterial);
    }

    [Fact]
    public void StarsFallOnlyAtNightInClearWeather()
    {
        PoolScene s = Pool();
        ParticleSystem star = Events(s).FallingStar;
        // Each Run covers 61 s in 0.1 s steps. A star never falls by day or in weather 3, but does
        // at night in weather 2, which also unlocks FallingStar.
        EngineHost.Run(61f, 0.1f);
        Assert.False(star.isPlaying);
        Hour(22);
        s.GeneralObject.GetComponent<MeteoManager>().currentWeather = 3;
        EngineHost.Run(61f, 0.1f);
        Assert.False(star.isPlaying);
        Assert.False(AchievementsManager.IsDone(AchievementType.FallingStar));
        s.GeneralObject.GetComponent<MeteoManager>().currentWeather = 2;
        EngineHost.Run(61f, 0.1f);
        Assert.True(star.isPlaying);
        Assert.True(AchievementsManager.IsDone(AchievementType.FallingStar));
    }

    [Fact]
    public void RandomEventsWaitForDayStartEndAndDoNotRepeat()
    {
        PoolScene s = Pool();
        EnvEventsManager ev = Events(s);
        // A second, inactive event is added beside the first, so that the no-repeat rule has
        // another event to choose.
        GameObject other = Node("Clowns", s.GeneralObject.transform, typeof(Animator), typeof(SingleEventManager));
        other.SetActive(false);
        ev.EnvEvents = new[] { ev.EnvEvents[0], other };
        // Time spent at night does not count: after 6 o'clock, no event starts before TimeEvent
        // seconds have passed, and one does just after.
        Hour(22);
        EngineHost.Run(ev.TimeEvent + 1f, 0.1f);
        Hour(6);
        EngineHost.Run(ev.TimeEvent - 1f, 0.1f);
        Assert.DoesNotContain(ev.EnvEvents, e => e.activeSelf);
        EngineHost.Run(1.1f);
        GameObject first = ev.EnvEvents[ev.LastEvent];
        Assert.True(first.activeSelf && ev.IsHappening);
        Assert.Equal(new[] { "Start" }, first.GetComponent<Animator>().triggersSet);
        // The first event ends within 30 s, and after the next interval the other event runs, not
        // the one that just ran.
        EngineHost.Run(30f);
        Assert.False(first.activeSelf || ev.IsHappening);
        EngineHost.Run(ev.TimeEvent + 0.1f, 0.1f);
        Assert.NotSame(first, ev.EnvEvents[ev.LastEvent]);
        Assert.True(ev.EnvEvents[ev.LastEvent].activeSelf);
    }

    [Fact]
    public void HotAirBalloonNeverStartsAtNight()
    {
        PoolScene s = Build();
        EnvEventsManager ev = Events(s);
        ev.EnvEvents[0].name = "HotAirBalloon";
        // RandTimeEvent of zero makes the event due at once. Even so, the balloon stays off
        // through 2 s at hour 22 and starts within a frame of hour 8.
        ev.RandTimeEvent = new Vector2(0, 0);
        EnviroManager.instance.Time.hours = 22;
        EngineHost.Run(2f);
        Assert.False(ev.EnvEvents[0].activeSelf);
        Hour(8);
        Assert.True(ev.EnvEvents[0].activeSelf);
    }

    /// <summary>
    /// An alien duck with an Animator and a Body mesh, whose UfoDuck waits 5 s, lifts with a force
    /// of 3 and fades to the given material; it sits at x 20.
    /// </summary>
    GameObject UfoDuck(PoolScene s, Material fade)
    {
        GameObject duck = Duck("Duck46Alien", typeof(DuckManager), null, s.BaseSet);
        duck.AddComponent<Animator>();
        Node("Body", duck.transform, typeof(MeshRenderer));
        Set(duck.AddComponent<UfoDuck>(), "TimeEvent", 5f, "ForceToApply", 3f, "FadeMat", fade);
        duck.transform.position = new Vector3(20f, 0f, 0f);
        return On(duck);
    }

    [Fact]
    public void UfoComesAtNightFliesOverTheDuckRobsItAndLeaves()
    {
        PoolScene s = Pool();
        var fade = new Material("Fade");
        GameObject duck = UfoDuck(s, fade);
        // By day nothing comes in 6 s; at night the UFO appears after its 5 s and targets this
        // duck.
        EngineHost.Run(6f);
        Assert.False(s.Ufo.activeSelf);
        Hour(22);
        EngineHost.Run(5.1f);
        Assert.True(s.Ufo.activeSelf);
        Assert.Same(duck, s.Ufo.GetComponent<UfoManager>().DuckTarget);
        Animator anim = duck.GetComponent<Animator>();
        // Steps up to 900 frames until the duck's animator is triggered; by then the UFO must
        // hover 15 units straight above the duck.
        for (int i = 0; i < 900 && anim.triggersSet.Count == 0; i++) EngineHost.Step();
        Vector3 over = s.Ufo.transform.position - duck.transform.position;
        Assert.True((over - Vector3.up * 15f).magnitude < 0.01f, over.ToString());
        Assert.Equal(new[] { "Activate" }, anim.triggersSet);
        Assert.Same(fade, duck.GetComponentInChildren<MeshRenderer>().sharedMaterial);
        // The lift is ForceToApply, 3, along local y; 6.1 s later the UFO has gone and the duck
        // has risen above 1.
        Assert.Equal(3f, duck.GetComponent<ConstantForce>().relativeForce.y);
        EngineHost.Run(6.1f);
        Assert.False(s.Ufo.activeSelf);
        Assert.True(duck.transform.position.y > 1f);
    }

    [Fact]
    public void UfoLeavesWhenItsDuckIsGone()
    {
        PoolScene s = Pool();
        GameObject duck = UfoDuck(s, new Material("Fade"));
        Hour(22);
        EngineHost.Run(5.1f);
        Assert.True(s.Ufo.activeSelf);
        // If the target is destroyed, the UFO leaves within 0.1 s.
        Object.Destroy(duck);
        EngineHost.Run(0.1f);
        Assert.False(s.Ufo.activeSelf);
    }

    [Fact]
    public void CloudsTakeTheColourOfTheHour()
    {
        // CloudsColor reads the hour from the Enviro singleton, so one is created first.
        On(Node("Enviro", null, typeof(EnviroManager)));
        GameObject clouds = Node("Clouds", null, typeof(ParticleSystem), typeof(CloudsColor));
        Color[] colors = { Color.white, new Color(1, 1, 0), new Color(0, 0, 1) };
        clouds.GetComponent<CloudsColor>().CloudColors = colors;
        ParticleSystem fx = On(clouds).GetComponent<ParticleSystem>();
        fx.startColor = new Color(1, 0, 0);
        EngineHost.Run(0.6f);
        Assert.Equal(colors[0], fx.startColor);
        // Each pair is an hour and the colour index expected: night at 5 and 19, the middle colour
        // at 6 to 8 and 16 to 18, and the first from 9 to 15.
        foreach ((int h, int c) in new[] { (5, 2), (6, 1), (8, 1), (9, 0), (15, 0), (16, 1), (18, 1), (19, 2) })
        {
            Hour(h);
            Assert.Equal(colors[c], fx.startColor);
        }
    }

    [Fact]
    public void EnviroSoundsGoToTheSfxMixer()
    {
        Pool();
        EnviroAudioSettings sounds = EnviroManager.instance.Audio.Settings;
        // Adds one clip to each of the ambient, weather and thunder lists; the mixer assigner must
        // route all three to the sfx group.
        var clips = new[] { sounds.ambientClips, sounds.weatherClips, sounds.thunderClips }.Select(l => { var c = new EnviroAudioClip(); l.Add(c); return c; }).ToArray();
        On(Node("EnviroMixer", null, typeof(EnviroAssignMixer)));
        EngineHost.Step();
        Assert.All(clips, c => Assert.Same(AudioMixers.instance.sfxMixer, c.audioMixerGroup));
    }

    [Fact]
    public void FireFlickersAndDriftsToThePositiveSide()
    {
        // Base intensity 2, base range 5 and a move scale of 2. The other fire has noMove set, so
        // it must stay where it started.
        GameObject fire = Set(Node("Fire", null, typeof(Light), typeof(FireMove)).GetComponent<FireMove>(),
            "LightInt", 2f, "LightRange", 5f, "MoveMulti", 2f).gameObject;
        GameObject still = Node("Still", null, typeof(Light), typeof(FireMove));
        still.GetComponent<FireMove>().noMove = true;
        fire.transform.position = still.transform.position = Vector3.one;
        On(fire); On(still);
        Light light = fire.GetComponent<Light>();
        var seen = new System.Collections.Generic.HashSet<float>();
        for (int i = 0; i < 60; i++)
        {
            EngineHost.Run(0.1f);
            Vector3 off = fire.transform.position - Vector3.one;
            // Intensity stays within 2..2.6 and range rises by the same amount, so an intensity of
            // 2.3 goes with a range of 5.3. Each position offset stays within 0..1, on the
            // positive side only.
            Assert.InRange(light.intensity, 2f, 2.6f);
            Assert.Equal(light.intensity - 2f, light.range - 5f, 4);
            Assert.All(new[] { off.x, off.y, off.z }, v => Assert.InRange(v, 0f, 1f));
            seen.Add(light.intensity);
        }
        Assert.True(seen.Count > 30);
        Assert.Equal(Vector3.one, still.transform.position);
    }

    [Fact]
    public void FlamingoDriftsUntilPiercedThenSinksAndIsRemoved()
    {
        Pool();
        GameObject bird = Node("Flamingo", null, typeof(Animator), typeof(AudioSource), typeof(BoxCollider), typeof(FlamingoManager));
        bird.tag = "flamingo";
        bird.GetComponent<AudioSource>().clip = Clip("Pop", 2f);
        var buoys = Enumerable.Range(0, 3).Select(i => Node("Buoy" + i, bird.transform, typeof(fx_buoyancy))).ToList();
        Node("Neck", bird.transform);
        bird.transform.position = new Vector3(0f, 10f, 0f);
        FlamingoManager flamingo = bird.GetComponent<FlamingoManager>();
        flamingo.Translation = new Vector3(1, 0, 0);
        On(bird);
        EngineHost.Run(2f);
        // A Translation of 1 along x gives a distance of about 2 after 2 s.
        Assert.Equal(2f, flamingo.distance, 1);
        // A trigger carrying PiercingDuck placed on the flamingo pierces it through contact: it is
        // flagged, the pop plays and Flamingo unlocks.
        GameObject piercer = Node("Piercer", null, typeof(BoxCollider), typeof(Rigidbody), typeof(PiercingDuck));
        piercer.GetComponent<BoxCollider>().isTrigger = true;
        piercer.transform.position = bird.transform.position;
        On(piercer);
        EngineHost.Step();
        Assert.True(flamingo.Pierced && bird.GetComponent<AudioSource>().isPlaying);
        Assert.True(AchievementsManager.IsDone(AchievementType.Flamingo));
        // After both the contact and a direct Pierce call, the animator holds a single pierce
        // trigger.
        flamingo.Pierce();
        Assert.Equal(new[] { "pierce" }, bird.GetComponent<Animator>().triggersSet);
        Vector3 at = bird.transform.position;
        // Once pierced the flamingo stops drifting. Its buoys turn off in order, the first by 10.1
        // s and all by 16.1 s.
        EngineHost.Run(10.1f);
        Assert.Equal(at, bird.transform.position);
        Assert.Equal(new[] { false, true, true }, buoys.Select(b => b.activeSelf));
        EngineHost.Run(6f);
        Assert.All(buoys, b => Assert.False(b.activeSelf));
        // The object still exists at 65.8 s after piercing but is destroyed by 66.1 s.
        EngineHost.Run(49.7f, 0.1f);
        Assert.True(bird);
        EngineHost.Run(0.3f);
        Assert.False(bird);
    }

    [Fact]
    public void CurtainsOpenOverTheirDurationThenStop()
    {
        GameObject stage = Node("Curtains", null, typeof(OpeningCurtains));
        Transform r = Node("R", stage.transform).transform, l = Node("L", stage.transform).transform;
        var curtains = Set(stage.GetComponent<OpeningCurtains>(), "curtainR", r, "curtainL", l, "duration", 2f, "finalScale", new Vector3(0.2f, 1f, 1f));
        On(stage);
        EngineHost.Run(1f);
        // Halfway through 2 s the scale is halfway from 1 to 0.2, which is 0.6, and both curtains
        // match.
        Assert.Equal(0.6f, r.localScale.x, 1);
        Assert.Equal(r.localScale, l.localScale);
        Assert.True(curtains.enabled);
        EngineHost.Run(1.1f);
        // Past the duration the scale stays at exactly 0.2 and the component disables itself.
        Assert.Equal(0.2f, r.localScale.x, 4);
        Assert.False(curtains.enabled);
    }

    /// <summary>
    /// Trigger zones go to (50, 10, 50) and solid movers to the mirror point (-50, -10, -50), so
    /// nothing touches until Into.
    /// </summary>
    static GameObject Body(string name, string tag, bool trigger, params System.Type[] more)
    {
        GameObject go = Node(name, null, new[] { typeof(BoxCollider) }.Concat(more).ToArray());
        go.tag = tag;
        go.GetComponent<BoxCollider>().isTrigger = trigger;
        go.transform.position = new Vector3(50f, 10f, 50f) * (trigger ? 1 : -1);
        return go;
    }

    static void Into(GameObject mover, GameObject zone) { mover.transform.position = zone.transform.position; EngineHost.Step(); }

    [Fact]
    public void CampGoalAndAchievementTriggersUnlockOnce()
    {
        Pool();
        GameObject camp = Node("Camp", null, typeof(Camp)), lit = Node("Lit", camp.transform), off = Node("Off", camp.transform);
        off.SetActive(false);
        Camp c = Set(camp.GetComponent<Camp>(), "CampGO", lit, "CampOFF", off);
        On(camp);
        EngineHost.Step();
        // Once started, the camp shows its unlit object and hides the lit one.
        Assert.True(!lit.activeSelf && off.activeSelf);
        // Watching the camp unlocks Campfire only once its lit object is active.
        c.OnWatchingCamp();
        Assert.False(AchievementsManager.IsDone(AchievementType.Campfire));
        lit.SetActive(true); // as the hat duck leaving the winter pool lights it
        c.OnWatchingCamp();
        Assert.True(AchievementsManager.IsDone(AchievementType.Campfire));

        GameObject goal = On(Body("Goal", "Untagged", true, typeof(GoalTrigger)));
        GameObject duck = On(Body("Duck", "duck", false, typeof(Rigidbody)));
        GameObject puck = On(Body("Puck", "ball", false, typeof(Rigidbody)));
        // A duck in the goal does nothing. A ball tagged ball scores: the goal deactivates and
        // HockeyGoal unlocks.
        Into(duck, goal);
        Assert.True(goal.activeSelf);
        Into(puck, goal);
        Assert.False(goal.activeSelf);
        Assert.True(AchievementsManager.IsDone(AchievementType.HockeyGoal));

        GameObject zone = Body("Zone", "Untagged", true, typeof(AchievementTrigger));
        zone.GetComponent<AchievementTrigger>().AchievementToUnlock = AchievementType.OpenSea;
        On(zone);
        // The zone unlocks its set achievement on contact and disables its own collider, so it
        // fires only once.
        Into(duck, zone);
        Assert.True(AchievementsManager.IsDone(AchievementType.OpenSea));
        Assert.False(zone.GetComponent<BoxCollider>().enabled);
    }

    [Fact]
    public void SoundTriggerAnswersDucksOnly() // the hot water trigger: DuckBehaviourTests' iced duck
    {
        Pool();
        GameObject sound = Body("Bell", "Untagged", true, typeof(AudioSource), typeof(SoundTrigger));
        sound.GetComponent<AudioSource>().clip = Clip("Bell", 5f);
        On(sound);
        GameObject puck = On(Body("Puck", "ball", false, typeof(Rigidbody)));
        GameObject duck = On(Body("Duck", "duck", false, typeof(Rigidbody)));
        // A ball entering the zone plays nothing; only a duck starts the sound.
        Into(puck, sound);
        Assert.False(sound.GetComponent<AudioSource>().isPlaying);
        Into(duck, sound);
        Assert.True(sound.GetComponent<AudioSource>().isPlaying);
    }

    [Fact]
    public void CollectingADuckShowsItsPictureAndIsSaved()
    {
        // Builds the pool scene with three inactive pictures registered with CollectManager and
        // steps once, so its start has run.
        List<GameObject> Open() // the pool scene with its three pictures, off
        {
            PoolScene s = PoolScene.Build();
            var images = Enumerable.Range(0, 3).Select(i => Node("Picture" + i, s.GeneralObject.transform)).ToList();
            images.ForEach(i => i.SetActive(false));
            s.GeneralObject.GetComponent<CollectManager>().DuckImages.AddRange(images);
            EngineHost.Step();
            return images;
        }
        List<GameObject> images = Open();
        Object.FindObjectOfType<CollectManager>().CollectDuck(1);
        Assert.Equal(new[] { false, true, false }, images.Select(i => i.activeSelf));
        // After the reset, a newly built scene shows picture 1 again, loaded from the save.
        EngineHost.Reset(); // a restart
        Assert.Equal(new[] { false, true, false }, Open().Select(i => i.activeSelf));
    }
}
