/*
 * Drives the pool scene through the engine host to check what the player sees and controls:
 * selecting ducks and views, orbiting and zooming, the idle cinematic camera, pausing, losing
 * ducks that drift off, naming ducks, start forces, splashing and two achievement checks. Each
 * test builds a scene, feeds input through Input axes, Click and Press, and advances time with
 * EngineHost.Step or Run. It then reads public members, or private fields through EngineHost.Get.
 * Add and Name wrap the setup a duck or a name edit needs and step one frame, so the next
 * assertion already sees its effect.
 */
using System.Collections.Generic;
using Suimono.Core;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class PlayerTests : EngineTest
{
    /// <summary>
    /// Builds a duck of the given id from the scene's base set, places it and registers it with
    /// GeneralManager under that id. It activates the object before AddDuck and steps a frame so
    /// that Start has run before the caller inspects it. With push false, NoRandForceOnStart is set
    /// and no start force comes; the force test relies on this for its stuck and moving ducks.
    /// </summary>
    static DuckManager Add(PoolScene s, string id, Vector3 at, bool push = true)
    {
        GameObject d = PoolScene.Duck(id, typeof(DuckManager), null, s.BaseSet);
        d.transform.position = at;
        d.GetComponent<DuckManager>().NoRandForceOnStart = !push;
        d.SetActive(true);
        s.General.AddDuck(d.GetComponent<DuckManager>(), id);
        EngineHost.Step();
        return d.GetComponent<DuckManager>();
    }

    /// <summary>
    /// A point d units along the camera's forward axis; a negative d lies behind the camera, as the
    /// golf ball test uses.
    /// </summary>
    static Vector3 Ahead(PoolScene s, float d) => s.Camera.transform.position + s.Camera.transform.forward * d;

    /// <summary>
    /// Reads the private current view index; the tests expect 0 whenever a duck has just been
    /// selected or the cinematic camera has ended.
    /// </summary>
    static int View(PoolScene s) => (int)EngineHost.Get(s.General, "currentHotspotIndex");

    static void Name(PoolScene s, string id, string name)
    {
        // Uses the book's entry for the id if it has one, or else builds a DuckUI node carrying
        // that id and a fresh name label, so names can be typed for ducks not yet in the book. The
        // step after OnNameEdited lets the name reach labels and saves.
        DuckUI ui = s.Book.GetUI(id) ?? PoolScene.Set(PoolScene.Node(id, s.Book.transform, typeof(DuckUI)).GetComponent<DuckUI>(),
            "duckID", id, "nameText", new GameObject().AddComponent<Text>());
        ui.OnNameEdited(name);
        EngineHost.Step();
    }

    static void Mouse(string axis, float v, int frames = 1)
    {
        // Sets the axis and steps once per frame, so the total drive scales with frames: 30 a
        // frame over 60 frames is what carries the orbit past its limit.
        for (int i = 0; i < frames; i++) { Input.SetAxis(axis, v); EngineHost.Step(); }
    }

    [Fact]
    public void SelectionModeClickSelectsDuckOrSwitchesToHotspot()
    {
        PoolScene s = Pool();
        GeneralManager gm = s.General;
        var look = s.Rig.GetComponent<SmoothMouseLook>();
        DuckManager duck = Add(s, "Duck2Classic", Ahead(s, 5f));
        bool clicked = false;
        duck.OnDuckClickedEvent = () => clicked = true;
        Click();
        Assert.Equal(0, gm.CurrentDuck); // a click outside selection mode only quacks

        // A right click enters selection mode, which shows the highlight and turns off mouse look
        // so the cursor can pick.
        Click(1);
        Assert.True(gm.DuckSelectionMode);
        Assert.True(s.HighlightObject.activeSelf);
        Assert.False(look.enabled);
        // Clicking the duck 5 units ahead fires its click event and makes it current. That is
        // index 1, after the base duck at 0. The view changes to 0, selection mode ends and mouse
        // look comes back.
        Click();
        Assert.True(clicked);
        Assert.Equal(1, gm.CurrentDuck);
        Assert.Equal(0, View(s));
        Assert.False(gm.DuckSelectionMode);
        Assert.False(s.HighlightObject.activeSelf);
        Assert.True(look.enabled);

        EngineHost.Step();
        // The collider is tagged hotspot, put on the Hotspots layer and given id 2; clicking it in
        // selection mode changes to view 2 and sets OnSunChair.
        GameObject spot = PoolScene.Node("Spot", null, typeof(BoxCollider), typeof(HotspotIdentifier));
        spot.tag = "hotspot";
        spot.layer = LayerMask.NameToLayer("Hotspots");
        PoolScene.Set(spot.GetComponent<HotspotIdentifier>(), "hotspotID", 2);
        spot.transform.position = Ahead(s, 4f);
        spot.SetActive(true);
        Click(1);
        Click();
        Assert.Equal(2, View(s));
        Assert.True(gm.OnSunChair);
        Assert.False(gm.DuckSelectionMode);

        Click(1);
        Click(1); // a second right click leaves selection mode
        Assert.False(gm.DuckSelectionMode);
        Assert.False(s.HighlightObject.activeSelf);
    }

    [Fact]
    public void MouseOrbitsWithinViewLimitsAndScrollZooms()
    {
        PoolScene s = Pool();
        var cam = s.Camera.GetComponent<Camera>();
        // Hotspot 1 limits yaw to ±20, pitch to -10..5 and field of view to 20..70.
        PoolScene.Set(s.Hotspots[1], "minimumX", -20f, "maximumX", 20f, "minimumY", -10f, "maximumY", 5f, "zoomMin", 20f, "zoomMax", 70f);
        // Pressing E changes to view 1, which opens at its widest zoom of 70.
        Press(KeyCode.E);
        Assert.Equal(1, View(s));
        Assert.Equal(70f, cam.fieldOfView, 3);

        Mouse("Mouse X", 30f, 60);
        Assert.Equal(20f, s.Rig.transform.localEulerAngles.y, 1);
        // Driving -30 for 120 frames stops at the -20 limit, which localEulerAngles reports
        // wrapped into 0..360 as 340.
        Mouse("Mouse X", -30f, 120);
        Assert.Equal(340f, s.Rig.transform.localEulerAngles.y, 1);
        // The pitch clamp shows as an Euler x of 10, the size of minimumY.
        Mouse("Mouse Y", -30f, 60); // down to the lowest pitch
        Assert.Equal(10f, s.Rig.transform.localEulerAngles.x, 1);

        // Scrolling 0.5 takes the field of view from 70 to 45, a change of 50 per scroll unit.
        // Scrolling 5 would give 45 - 250, clamped to 20, and -5 gives 20 + 250, clamped to 70.
        Mouse("Mouse ScrollWheel", 0.5f);
        Assert.Equal(45f, cam.fieldOfView, 3);
        Mouse("Mouse ScrollWheel", 5f);
        Assert.Equal(20f, cam.fieldOfView, 3);
        Mouse("Mouse ScrollWheel", -5f);
        Assert.Equal(70f, cam.fieldOfView, 3);
    }

    [Fact]
    public void CinematicCameraStartsWhenIdleTravelsAndMouseEndsIt()
    {
        PoolScene s = Pool();
        var look = s.Rig.GetComponent<SmoothMouseLook>();
        Add(s, "Duck2Classic", new Vector3(3f, 0f, 0f));
        // With no input, the cinematic camera has not started after 28 s but is running by 31 s.
        EngineHost.Run(28f);
        Assert.False(look.AutoCameraEnabled);
        EngineHost.Run(3f);
        Assert.True(look.AutoCameraEnabled);

        var views = new HashSet<int>();
        var ducks = new HashSet<int>();
        // For 9000 frames, records every view shown and, while in view 0, which duck is followed;
        // the camera must move between views and between both ducks.
        for (int i = 0; i < 60 * 150; i++)
        {
            EngineHost.Step();
            views.Add(View(s));
            if (View(s) == 0) ducks.Add(s.General.CurrentDuck);
        }
        Assert.True(views.Count > 1 && ducks.Count > 1);
        Assert.True(look.AutoCameraEnabled);

        // Any mouse movement ends the cinematic camera and returns to view 0. It resets the idle
        // time, so 20 s later it has not restarted.
        Mouse("Mouse X", 1f);
        Assert.False(look.AutoCameraEnabled);
        Assert.Equal(0, View(s));
        EngineHost.Run(20f);
        Assert.False(look.AutoCameraEnabled);
    }

    [Fact]
    public void CinematicCameraEndsIdleSelectionModeAndFollowsTheSetting()
    {
        PoolScene s = Pool();
        var look = s.Rig.GetComponent<SmoothMouseLook>();
        // Selection mode left idle for 31 s is ended by the cinematic camera, which also turns
        // mouse look back on.
        Click(1);
        EngineHost.Run(31f);
        Assert.False(s.General.DuckSelectionMode);
        Assert.True(look.enabled);
        Assert.True(look.AutoCameraEnabled);

        // Mouse movement stops the running camera; with the cinematicCamera setting off it does
        // not start again even after 40 s idle.
        Mouse("Mouse Y", 1f);
        s.Saves.GetSettings().cinematicCamera = false;
        EngineHost.Run(40f);
        Assert.False(look.AutoCameraEnabled);
    }

    [Fact]
    public void EscapePausesAndResumes()
    {
        PoolScene s = Pool();
        var pause = s.GeneralObject.GetComponent<PauseManager>();
        var menu = (GameObject)EngineHost.Get(pause, "pauseMenu");
        EngineHost.Run(1f);
        // Escape pauses, opens the pause menu and shows the cursor.
        Press(KeyCode.Escape);
        Assert.True(pause.IsPaused);
        Assert.True(menu.activeSelf);
        Assert.True(Cursor.visible);
        // Takes the cooldown fill and rig rotation before a long pause, so that any change while
        // paused shows.
        float fill = s.Cooldown.fillAmount;
        Quaternion rig = s.Rig.transform.rotation;
        // During 130 s of pause, E and mouse movement have no effect. The fill stays, no duck is
        // added beyond the base one, and the view stays at 0. The rig does not turn, and the
        // cinematic camera never starts.
        EngineHost.Run(130f);
        Press(KeyCode.E);
        Mouse("Mouse X", 30f, 30);
        Assert.Equal(fill, s.Cooldown.fillAmount);
        Assert.Single(s.General.Ducks);
        Assert.Equal(0, View(s));
        Assert.Equal(rig, s.Rig.transform.rotation);
        Assert.False(s.Rig.GetComponent<SmoothMouseLook>().AutoCameraEnabled);

        // A second Escape resumes and hides the menu and cursor; the cooldown goes on filling
        // within a second.
        Press(KeyCode.Escape);
        Assert.False(pause.IsPaused);
        Assert.False(menu.activeSelf);
        Assert.False(Cursor.visible);
        EngineHost.Run(1f);
        Assert.True(s.Cooldown.fillAmount > fill);
    }

    [Fact]
    public void EscapeOnExcludedViewGoesToItsEscapeView()
    {
        PoolScene s = Pool();
        // View 2 is excluded from the auto camera and names view 1 as its Escape view. Escape
        // there goes to view 1 instead of pausing, and a further Escape from view 1 pauses.
        s.Hotspots[2].ExcludeFromAutoCamera = true;
        s.Hotspots[2].HotspotToGoOnEsc = 1;
        s.General.SwitchSunChair(2);
        Press(KeyCode.Escape);
        Assert.False(s.GeneralObject.GetComponent<PauseManager>().IsPaused);
        Assert.Equal(1, View(s));
        Press(KeyCode.Escape);
        Assert.True(s.GeneralObject.GetComponent<PauseManager>().IsPaused);
    }

    [Fact]
    public void FarDuckIsRemovedWithOpenSea()
    {
        PoolScene s = Pool();
        // With the base duck, the scene holds three ducks; ChangeDuck(2) makes the near classic
        // duck current.
        DuckManager far = Add(s, "Duck3Pirate", Vector3.zero), near = Add(s, "Duck2Classic", Vector3.zero);
        s.General.ChangeDuck(2);
        // At 999 along x the far duck stays. At (800, 0, 800), about 1131 from the origin, it is
        // destroyed and the counter drops to 2.
        far.transform.position = new Vector3(999f, 0f, 0f);
        EngineHost.Step();
        Assert.Equal(3, s.General.Ducks.Count);
        Assert.False(AchievementsManager.IsDone(AchievementType.OpenSea));
        far.transform.position = new Vector3(800f, 0f, 800f);
        EngineHost.Step();
        Assert.True(far == null);
        Assert.Equal("2", s.Counter.text);
        Assert.Same(near.gameObject, s.General.GetCurrentDuck()); // the selection stays on its duck
        // Falling below y -1000 also removes a duck. When the current duck is removed, the
        // selection falls back to index 0, and removing one this way unlocks OpenSea.
        near.transform.position = new Vector3(0f, -1001f, 0f);
        EngineHost.Step();
        Assert.Single(s.General.Ducks);
        Assert.Equal(0, s.General.CurrentDuck); // and moves on when its duck goes
        Assert.True(AchievementsManager.IsDone(AchievementType.OpenSea));
        Assert.Contains("Achievement: OpenSea", Log);
        s.BaseDuck.transform.position = new Vector3(0f, -1001f, 0f); // the last duck goes too
        EngineHost.Step();
        Assert.Empty(s.General.Ducks);
        // With no ducks left, a new one arrives within 121 s and is followed.
        EngineHost.Run(121f);
        Assert.Same(s.General.Ducks[0], s.General.GetCurrentDuck()); // the next one to come is followed
    }

    [Fact]
    public void InWinterSceneCampLightsOrCabinRescuesFarDucks()
    {
        PoolScene s = PoolScene.Build();
        // Building the scene without Pool and naming the active scene dlc2Env gives the winter
        // rules, with the camp and the cable car cabin.
        SceneManager.SetActiveSceneName("dlc2Env");
        GameObject campObj = PoolScene.Node("Camp", null, typeof(Camp));
        Camp camp = PoolScene.Set(campObj.GetComponent<Camp>(), "CampGO", PoolScene.Node("On", campObj.transform), "CampOFF", PoolScene.Node("Off", campObj.transform));
        GameObject cabin = PoolScene.Node("Cabin", null, typeof(CableCarCabin));
        Transform wait = PoolScene.Node("Wait", cabin.transform).transform;
        wait.position = new Vector3(5f, 10f, 5f);
        campObj.SetActive(true);
        cabin.SetActive(true);
        EngineHost.Step();
        DuckManager hat = Add(s, "Duck8HatProp", Vector3.zero), classic = Add(s, "Duck2Classic", Vector3.zero),
            pirate = Add(s, "Duck3Pirate", Vector3.zero), firework = Add(s, "DLC1Duck4Firework", Vector3.zero);
        Assert.False(camp.CampGO.activeSelf);
        var far = new Vector3(2000f, 0f, 0f);
        // Sending three ducks far away lights the camp, and the hat and firework ducks are
        // destroyed. The classic duck is rescued instead: it is parented to the cabin, moved to
        // its Wait point and deactivated. The count of 2 covers the base and pirate ducks only.
        hat.transform.position = firework.transform.position = classic.transform.position = far;
        EngineHost.Step();
        Assert.True(camp.CampGO.activeSelf);
        Assert.False(camp.CampOFF.activeSelf);
        Assert.True(hat == null && firework == null);
        Assert.False(classic == null || classic.gameObject.activeSelf);
        Assert.Equal(cabin.transform, classic.transform.parent);
        Assert.Equal(wait.position, classic.transform.position);
        Assert.Equal(2, s.General.Ducks.Count);
        // The cabin already holds a duck, so a second far duck is destroyed, and in this scene no
        // loss unlocks OpenSea.
        pirate.transform.position = far; // only one duck is rescued
        EngineHost.Step();
        Assert.True(pirate == null);
        Assert.False(AchievementsManager.IsDone(AchievementType.OpenSea));
    }

    [Fact]
    public void TypedNamesAreSavedShownAndHidden()
    {
        PoolScene s = Pool();
        DuckManager duck = Add(s, "Duck2Classic", Vector3.zero);
        // Typed names show on the duck labels, and a later name replaces the earlier one. The book
        // entry and the reloaded save file both hold the last name.
        Name(s, "Duck2Classic", "Bob");
        Name(s, "Duck1Base", "Ann");
        Assert.Equal("Bob", duck.duckName.text);
        Assert.Equal("Ann", s.BaseDuck.duckName.text);
        Name(s, "Duck2Classic", "Rob");
        Assert.Equal("Rob", duck.CustomName);
        Assert.Equal("Rob", s.Book.GetUI("Duck2Classic").transform.Find("Name").GetComponent<Text>().text);
        DucksFile file = s.Saves.GetDucks();
        file.Load();
        Assert.Equal("Rob", file.GetDuckName("Duck2Classic"));
        Assert.Equal("Ann", file.GetDuckName("Duck1Base"));

        // A SettingsManager that was never activated still applies SetNames. Hiding names turns
        // off existing labels and the label of a duck added afterwards; showing them turns that
        // label back on.
        var menu = PoolScene.Node("Settings", null, typeof(SettingsManager)).GetComponent<SettingsManager>(); // the closed menu's toggle
        menu.SetNames(false);
        Assert.False(duck.duckName.gameObject.activeSelf);
        Assert.False(s.BaseDuck.duckName.gameObject.activeSelf);
        DuckManager later = Add(s, "Duck3Pirate", Vector3.zero);
        Assert.False(later.duckName.gameObject.activeSelf);
        menu.SetNames(true);
        Assert.True(later.duckName.gameObject.activeSelf);
    }

    [Fact]
    public void SpecialNamesRevealTheCodeRaiseTheClueAndShowThePoster()
    {
        PoolScene s = Pool();
        // The save file holds a four character code, which the special names reveal in two halves.
        string code = s.Saves.GetDucks().GetDecryptedCode();
        Assert.Equal(4, code.Length);
        DuckManager psy = Add(s, "Duck22Psichedelic", Vector3.zero), bw = Add(s, "Duck26BW", Vector3.zero),
            turbo = Add(s, "DLC1Duck26Turbolento", Vector3.zero);
        int clues = 0;
        s.General.OnFirstClueDiscovered += (o, e) => clues++;

        // This special name shows the first half of the code on the label and raises
        // OnFirstClueDiscovered once, while the save keeps the name as typed.
        Name(s, "Duck22Psichedelic", "LSDina");
        Assert.Equal(code.Substring(0, 2), psy.duckName.text);
        Assert.Equal(1, clues);
        Assert.Equal("LSDina", s.Saves.GetDucks().GetDuckName("Duck22Psichedelic"));

        Name(s, "Duck26BW", "Hedy");
        Assert.Equal(code.Substring(2, 2), bw.duckName.text);

        var poster = (GameObject)EngineHost.Get(s.General, "turboPoster");
        // The name TurboLento turns on the turbo poster and stays on the label; any other name for
        // that duck turns the poster off.
        Name(s, "DLC1Duck26Turbolento", "TurboLento");
        Assert.True(poster.activeSelf);
        Assert.Equal("TurboLento", turbo.duckName.text);
        Name(s, "DLC1Duck26Turbolento", "Turbo");
        Assert.False(poster.activeSelf);
    }

    [Fact]
    public void DuckIsPushedAtStartAndNudgedOnlyWhenStuck()
    {
        PoolScene s = Pool();
        // pushed and lifted get the start force, while stuck and moving do not. Moving is given 2
        // along z with no drag so that it keeps going.
        DuckManager pushed = Add(s, "Duck2Classic", Vector3.zero), stuck = Add(s, "Duck3Pirate", Vector3.zero, false),
            moving = Add(s, "Duck22Psichedelic", Vector3.zero, false), lifted = Add(s, "Duck26BW", Vector3.zero);
        moving.GetComponent<Rigidbody>().velocity = new Vector3(0f, 0f, 2f);
        moving.GetComponent<Rigidbody>().drag = 0f;
        // The start push is not there at 1.9 s but is by 2.1 s.
        EngineHost.Run(1.9f);
        Assert.Equal(Vector3.zero, pushed.GetComponent<ConstantForce>().relativeForce);
        EngineHost.Run(0.2f);
        Assert.NotEqual(Vector3.zero, pushed.GetComponent<ConstantForce>().relativeForce);
        // A force set by the duck's own behaviour meanwhile survives when the start push ends,
        // since only the push's own force is cleared.
        lifted.GetComponent<ConstantForce>().relativeForce = Vector3.up; // a behaviour's own force meanwhile, as the UFO's lift
        EngineHost.Run(2f);
        Assert.Equal((Vector3.zero, Vector3.up), (pushed.GetComponent<ConstantForce>().relativeForce, lifted.GetComponent<ConstantForce>().relativeForce));

        bool nudged = false, movingNudged = false;
        // Over 1680 frames, the still duck is nudged at some point, but the moving one never is.
        for (int i = 0; i < 60 * 28; i++)
        {
            EngineHost.Step();
            nudged |= stuck.GetComponent<ConstantForce>().relativeForce != Vector3.zero;
            movingNudged |= moving.GetComponent<ConstantForce>().relativeForce != Vector3.zero;
        }
        Assert.True(nudged);
        Assert.False(movingNudged);
    }

    [Fact]
    public void DuckSplashesIntoWaterAndSinks()
    {
        PoolScene s = Pool();
        // Dropped from 10 units with nothing playing, the duck splashes when it reaches the water:
        // particles and the Splash clip start together.
        DuckManager duck = Add(s, "Duck2Classic", new Vector3(0f, 10f, 0f));
        var splash = duck.SplashFX.GetComponent<ParticleSystem>();
        var aux = duck.GetComponent<AudioSource>();
        Assert.False(splash.isPlaying || aux.isPlaying);
        duck.transform.position = Vector3.zero;
        EngineHost.Step();
        Assert.True(splash.isPlaying && aux.isPlaying);
        Assert.Equal("Splash", aux.clip.name);

        // Sinking puts the duck in no-action, sets the head buoy's strength to 1 and turns off the
        // four body buoyancies. The head buoy lasts past 2 s but is gone by 3 s.
        duck.Sink();
        Assert.True(duck.IsNoAction);
        Assert.Equal(1f, duck.HeadBuoy.buoyancyStrength);
        for (int i = 0; i < 4; i++) Assert.False(duck.Buoyancies[i].activeSelf);
        EngineHost.Run(2f);
        Assert.True(duck.HeadBuoy.gameObject.activeSelf);
        EngineHost.Run(1f);
        Assert.False(duck.HeadBuoy.gameObject.activeSelf);
    }

    [Fact]
    public void GolfBallSeenUnderwaterUnlocksTheAchievement()
    {
        PoolScene s = Pool();
        var ball = new GameObject("GolfBall");
        s.General.GolfBall = ball;
        ball.transform.position = Ahead(s, 5f);
        EngineHost.Step();
        Assert.False(AchievementsManager.IsDone(AchievementType.GolfBall)); // above water
        // Raising the fog's water surface to 50 puts the camera underwater. The ball then counts
        // only in front of it and within range: at 10 units it unlocks, but not behind or at 20.
        s.Camera.GetComponent<Suimono_UnderwaterFog>().waterSurfaceHeight = 50f;
        ball.transform.position = Ahead(s, -5f);
        EngineHost.Step();
        ball.transform.position = Ahead(s, 20f);
        EngineHost.Step();
        Assert.False(AchievementsManager.IsDone(AchievementType.GolfBall)); // behind, then too far
        ball.transform.position = Ahead(s, 10f);
        EngineHost.Step();
        Assert.True(AchievementsManager.IsDone(AchievementType.GolfBall));
    }

    [Fact]
    public void SpawnAlienDuckAddsItUnlockedAndNamed()
    {
        PoolScene s = Pool();
        // A name typed before the alien duck exists is used when SpawnAlienDuck adds it at the
        // spawn point. The spawn also marks the duck found in the saves and in the book.
        Name(s, "Duck46Alien", "Zork");
        s.General.SpawnAlienDuck();
        EngineHost.Step();
        Assert.Equal(2, s.General.Ducks.Count);
        DuckManager alien = s.General.GetDuck(1);
        Assert.Equal("Duck46Alien", alien.duckID);
        Assert.Equal("Zork", alien.CustomName);
        Assert.Equal(s.General.SpawnPoint.position, alien.transform.position);
        Assert.Contains("Duck46Alien", s.Saves.GetDucks().ducksFound);
        Assert.True(s.Book.GetUI("Duck46Alien").transform.Find("Found").gameObject.activeSelf);
    }
}
