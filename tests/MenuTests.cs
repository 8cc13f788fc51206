/*
 * Checks the menu-side systems one at a time: achievements, mixer routing and fades, settings
 * persistence, save slots and save files, set and DLC toggles, stage browsing and loading, and
 * small UI pieces such as scrolling, typed text, the counter hover, screenshots and Steam
 * start-up. Each test builds only the objects it needs with Node and fills private fields by name
 * with Set. It activates objects after wiring, so Awake and Start see complete fields. Steam
 * ownership and store requests go through the Steamworks helpers, and Reset starts a new session
 * while saved data carries over.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using Steamworks;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.Audio;
using UnityEngine.Localization;
using UnityEngine.Localization.Settings;
using UnityEngine.UI;
using Xunit;
using static PoolScene;
using static UnityEngine.EngineHost;
using AM = AchievementsManager;
using AT = AchievementType;

public class MenuTests : EngineTest
{
    static Saves MakeSaves()
    {
        // One object holds the three file components and Saves; it is activated only after Saves
        // points at them, and the static instance is returned.
        GameObject g = Node("Saves", null, typeof(SaveFile), typeof(SettingsFile), typeof(DucksFile), typeof(Saves));
        Set(g.GetComponent<Saves>(), "gameSave", g.GetComponent<SaveFile>(), "settingsSave", g.GetComponent<SettingsFile>(), "ducksSave", g.GetComponent<DucksFile>());
        g.SetActive(true);
        return Saves.instance;
    }

    static AudioMixer Mixers()
    {
        // All three groups share one mixer exposing the three volume parameters, so any volume can
        // be read from the returned mixer.
        var m = new AudioMixer();
        foreach (string p in new[] { "MusicVolume", "SFXVolume", "SFX2Volume" }) m.ExposeParameter(p);
        GameObject g = Node("Mixers", null, typeof(AudioMixers));
        Set(g.GetComponent<AudioMixers>(), "musicMixer", new AudioMixerGroup(m, "M"), "sfxMixer", new AudioMixerGroup(m, "S"), "sfx2Mixer", new AudioMixerGroup(m, "S2"));
        g.SetActive(true);
        return m;
    }

    static Locale AddLocale(string code, params string[] kv)
    {
        var l = new Locale(code);
        // Arguments are key and value pairs for the UI table, and an odd count makes kv[i + 1] run
        // past the end; locales keep the order added, which language indexes depend on.
        for (int i = 0; i < kv.Length; i += 2) l.AddEntry("UI", kv[i], kv[i + 1]);
        LocalizationSettings.AvailableLocales.Locales.Add(l);
        return l;
    }

    static T UI<T>(GameObject parent) where T : Component => Node("UI", parent.transform, typeof(T)).GetComponent<T>();
    /// <summary>
    /// Whether the given child of c is active, used for graphic and store-button children.
    /// </summary>
    static bool On(Component c, int child) => c.transform.GetChild(child).gameObject.activeSelf;
    static float Vol(AudioMixer m, string p) { m.GetFloat(p, out float v); return v; }
    /// <summary>
    /// The single added set's ID joined to the single set name in the save; Single throws unless
    /// each holds exactly one, so a result such as BaseBase also proves nothing else was added.
    /// </summary>
    static string Added() => SetsManager.instance.GetAddedSets().Single().GetID() + Saves.instance.GetSave().sets.Single();
    /// <summary>
    /// DLCManager's nested types are non-public, so they are reached by reflection.
    /// </summary>
    static Type Nested(string n) => typeof(DLCManager).GetNestedType(n, System.Reflection.BindingFlags.NonPublic);
    /// <summary>
    /// A DLCUIToggles entry for DLC1 bound to the given toggle.
    /// </summary>
    static object Entry(SetToggle t) => Set(Activator.CreateInstance(Nested("DLCUIToggles")), "dlcID", DLCs.DLC1, "dlcToggle", t);

    // Toggles (child 0 the toggle, 1 the store button) of the base set, the seasonal set and a set of DLC 1001.
    static DLCManager DlcMenu(out SetToggle[] t)
    {
        // The DLC asset ties DLC1 to app id 1001, which store requests and ownership checks use
        // below.
        MakeSaves(); DLC dlc = Set(ScriptableObject.CreateInstance<DLC>(), "dlc", DLCs.DLC1, "steamAppId", 1001u);
        GameObject g = Node("Sets", null, typeof(SetsManager)), menu = Node("DLC", null, typeof(DLCManager));
        // Each toggle object holds a Toggle as child 0 and a store Button as child 1.
        t = new[] { "Base", "Season", "Winter" }.Select(id => Node(id, menu.transform)).Select(o =>
            Set(o.AddComponent<SetToggle>(), "setID", o.name, "toggleSelector", UI<Toggle>(o), "storeButton", UI<Button>(o))).ToArray();
        // One set per toggle with a single common duck named after it, such as SeasonDuck; only
        // Winter is bound to the DLC.
        Set(g.GetComponent<SetsManager>(), "duckSets", t.Select(s => Set(ScriptableObject.CreateInstance<DuckSet>(), "setID", s.setID, "boundDLC",
            s.setID == "Winter" ? dlc : null, "commonDucks", new List<DuckEntry> { new DuckEntry { duckID = s.setID + "Duck" } })).ToList());
        // The sets object is activated before the menu is wired, because the seasonal set is
        // looked up through SetsManager.instance.
        Array toggles = Array.CreateInstance(Nested("DLCUIToggles"), 1); toggles.SetValue(Entry(t[2]), 0); g.SetActive(true);
        Set(menu.GetComponent<DLCManager>(), "supportedDLCs", new List<DLC> { dlc }, "baseSet", Entry(t[0]), "seasonalSetToggle", t[1],
            "seasonalSet", SetsManager.instance.GetSet("Season"), "toggles", toggles, "stages", Array.CreateInstance(Nested("DLCUIStage"), 0));
        menu.SetActive(true);
        return menu.GetComponent<DLCManager>();
    }

    [Fact]
    public void AchievementsUnlockOnceLoadAndClear()
    {
        // With four ducks, Bee is unlocked twice but logged once, the third collected duck unlocks
        // Collected_3 and the fourth Collected_All, so exactly three log lines appear.
        AM.NumDucks = 4; AM.Init(); AM.UnlockAchievement(AT.Bee); AM.UnlockAchievement(AT.Bee);
        for (int i = 0; i < 4; i++) AM.OnDuckCollected();
        Assert.Equal(new[] { "Achievement: Bee", "Achievement: Collected_3", "Achievement: Collected_All" }, Log);
        Reset(); // a new session
        // After Reset, Init reads Bee back as done; ClearAll then Init leaves it undone.
        AM.Init(); Assert.True(AM.IsDone(AT.Bee)); AM.ClearAll(); AM.Init(); Assert.False(AM.IsDone(AT.Bee));
    }

    [Fact]
    public void MixersRouteSourcesAndFade()
    {
        AudioMixer mixer = Mixers(); GameObject src = Node("Src", null, typeof(AudioSource), typeof(AssignMixer), typeof(AudioMixerController));
        GameObject group = Node("Group", null, typeof(AudioSource), typeof(AudioSource), typeof(AudioSourcesController));
        // The second source starts at 0.4, so its restored volume can be told apart from the first
        // source's 1.
        Set(src.GetComponent<AssignMixer>(), "audioType", AssignMixer.AudioType.Music); AudioSource[] s = group.GetComponents<AudioSource>(); s[1].volume = 0.4f;
        var sources = Set(group.GetComponent<AudioSourcesController>(), "audioSources", s, "LoadVolumesOnAwake", true, "SetZeroVolumesOnAwake", true);
        mixer.SetFloat("SFXVolume", -10f); src.SetActive(true); group.SetActive(true); Step(); // the first frame keeps the volume
        Assert.Equal((0f, AudioMixers.instance.musicMixer), (s[0].volume, src.GetComponent<AudioSource>().outputAudioMixerGroup));
        // A one second fade down drives SFXVolume to -60, and the controller disables itself when
        // done.
        var fade = src.GetComponent<AudioMixerController>(); fade.StartFadeDown(1f); Run(1.1f);
        Assert.Equal((-60f, false), (Vol(mixer, "SFXVolume"), fade.enabled));
        // Fading up returns SFXVolume to its earlier -10 and each source to its remembered volume,
        // 1 and 0.4.
        fade.StartFadeUp(1f); sources.StartFadeUp(1f); Run(1.1f); Assert.Equal((-10f, 1f, 0.4f), (Vol(mixer, "SFXVolume"), s[0].volume, s[1].volume));
    }

    [Fact]
    public void SettingsLoadIntoTheMenuAndAreSaved()
    {
        SettingsFile f = MakeSaves().GetSettings(); AudioMixer mixer = Mixers(); Locale en = AddLocale("en-US"); Locale it = AddLocale("it-IT");
        // Loading finds no file on disk; the values below are written and saved before the menu
        // exists.
        f.Load(); // no file yet
        (f.musicVolume, f.sfxVolume, f.windowed, f.showNamed, f.cinematicCamera, f.resIndex, f.maxRes, f.languageIndex) = (0.5f, 0.25f, true, false, false, 1, Screen.resolutions.Length, 1);
        // Each toggle is wired under its name plus Toggle or CustomToggle, with its On graphic as
        // child 0 and Off as child 1.
        f.Save(); GameObject menu = Node("Menu", null, typeof(SettingsManager)); var m = menu.GetComponent<SettingsManager>(); var t = new List<Toggle>();
        foreach (string n in new[] { "fullscreen", "showNames", "cinematicCamera" })
        {
            GameObject g = Node(n, menu.transform, typeof(Toggle), typeof(CustomToggle)); t.Add(g.GetComponent<Toggle>());
            Set(g.GetComponent<CustomToggle>(), "toggle", t.Last(), "onGraphic", Node("On", g.transform), "offGraphic", Node("Off", g.transform));
            Set(m, n + "Toggle", t.Last(), n + "CustomToggle", g.GetComponent<CustomToggle>());
        }
        Slider music = UI<Slider>(menu), sfx = UI<Slider>(menu); Dropdown res = UI<Dropdown>(menu);
        // A short run lets the menu load the saved settings into its controls.
        Set(m, "musicSlider", music, "sfxSlider", sfx, "resolutionsDropdown", res, "vSyncDropdown", UI<Dropdown>(menu)); menu.SetActive(true); Run(0.05f);
        // resIndex 1 picks the 1600x900@60Hz option, and languageIndex 1 the second locale added,
        // it-IT.
        Assert.Equal((0.5f, 0.25f, "1600x900@60Hz", it), (music.value, sfx.value, res.options[res.value].text, LocalizationSettings.SelectedLocale));
        // Mixer volumes are 20 times the natural log of the slider value: 0.5 gives about -13.86
        // and 0.25 about -27.73.
        Assert.Equal((Mathf.Log(0.5f) * 20f, Mathf.Log(0.25f) * 20f), (Vol(mixer, "MusicVolume"), Vol(mixer, "SFXVolume")));
        Assert.Equal((true, false, false, true), (t[0].isOn, t[1].isOn, t[2].isOn, On(t[1], 1))); // names off

        // Each setter applies at once: music 1 gives 0, resolution 0 a width of 1280, vSync 0 a
        // vSyncCount of 0, and language 0 en-US.
        m.SetMusicVolume(1f); m.SetSFXVolume(0.5f); m.SetFullscreen(false); m.SetNames(true); m.SetCinematicCamera(true); m.SetResolution(0); m.SetVsync(0); m.SetLanguage(0);
        Assert.Equal((0f, true, 1280, 0, en), (Vol(mixer, "MusicVolume"), Screen.fullScreen, Screen.width, QualitySettings.vSyncCount, LocalizationSettings.SelectedLocale));
        // Reading the settings file back shows every setter also saved its value.
        var d = new SettingsData(); SaveSystem.LoadSettings(ref d);
        Assert.Equal((1f, 0.5f, false, true, true, 0, 0, 0), (d.musicVolume, d.sfxVolume, d.windowed, d.showNamed, d.cinematicCamera, d.resIndex, d.vSyncIndex, d.languageIndex));
    }

    [Fact]
    public void SaveSlotListsAndLoadsASavedGameAndSaveFilesAreKept()
    {
        AddLocale("en-US", "pool", "Pool", "empty", "Empty"); PoolScene s = Pool(); Text[] tx = null; GameObject loading = null;
        // One StageName asset maps BaseStage to the localized pool key.
        var names = Set(ScriptableObject.CreateInstance<StageName>(), "stages", new[] { Set(new StageName.StagesNames(), "stageID", "BaseStage",
            "stageName", new LocalizedString("UI", "pool")) });
        SaveSlot Slot(UnityEngine.Events.UnityAction<int> press) // slot 1 of a menu, wired as its scene wires it
        {
            // Slot 1 with three texts for time, stage and ducks; the loading screen starts hidden,
            // and the given action is hooked to LoadButton.
            GameObject g = Node("Slot", null, typeof(SaveSlot)), menu = Node("Menu", g.transform); loading = Node("Loading", g.transform);
            tx = new[] { UI<Text>(g), UI<Text>(g), UI<Text>(g) }; loading.SetActive(false); // time, stage, ducks
            var slot = Set(g.GetComponent<SaveSlot>(), "saveSlot", 1, "emptyString", new LocalizedString("UI", "empty"), "saveTime", tx[0], "saveMap", tx[1],
                "savedDucks", tx[2], "stageNames", names, "screenToDeactivate", menu, "screenToDeactivate2", menu, "screenToActivate", loading,
                "LoadButton", new UnityEngine.Events.UnityEvent<int>());
            slot.LoadButton.AddListener(press); g.SetActive(true); slot.Populate();
            return slot;
        }
        // The pause slot saves through GeneralManager.Save; pressing load on an empty slot shows
        // Empty and leaves the loading screen closed.
        SaveSlot pause = Slot(s.General.Save); pause.PressLoad(); Assert.Equal(("Empty", false), (tx[1].text, loading.activeSelf)); // nothing saved yet
        Run(121f); pause.LoadSave(); pause.Populate(); // a duck came in, and the pause menu saves the game
        // The time parses as an en-US date from the last two minutes, and one spawned duck shows
        // as 2 of 5.
        Assert.InRange(DateTime.Parse(tx[0].text, new System.Globalization.CultureInfo("en-US")), DateTime.Now.AddMinutes(-2), DateTime.Now);
        Assert.Equal(("Pool", "2/5"), (tx[1].text, tx[2].text));
        SaveSystem.Delete(1); pause.Populate(); pause.PressLoad(); Assert.Equal(("Empty", false), (tx[1].text, loading.activeSelf)); // deleted
        // Saved again so the restart below has a game to load; the spawned duck's id is kept for
        // comparison.
        pause.LoadSave(); string duck = s.General.Ducks[1].GetComponent<DuckManager>().duckID;

        Reset(); AddLocale("en-US", "pool", "Pool", "empty", "Empty"); s = PoolScene.Menu(); // a restart, in the main menu
        ((List<DuckSet>)Get(SetsManager.instance, "duckSets")).Add(Set(ScriptableObject.CreateInstance<DuckSet>(), "setID", "SeasonalSet", "commonDucks", new List<DuckEntry>()));
        // The BaseStage address loads a scene of that name whose loading runs the pool builder.
        GameObject stages = Node("Stages", null, typeof(StageManager)); Addressables.RegisterScene("BaseStage", "BaseStage", s.BuildPool);
        Set(stages.GetComponent<StageManager>(), "stages", new List<Stage> { Set(ScriptableObject.CreateInstance<Stage>(), "stageID", "BaseStage",
            "sceneAsset", new AssetReference("BaseStage")) }, "duckLoading", UI<Image>(stages), "barLoading", UI<Image>(stages), "duckEndPosition", stages.transform);
        // The slot now calls StageManager.LoadSave; after 1.5 seconds the stage is active, only
        // BaseSet is added although a seasonal set is registered, and the saved duck is back at
        // index 1.
        stages.SetActive(true); Slot(stages.GetComponent<StageManager>().LoadSave).PressLoad(); Run(1.5f);
        Assert.Equal(("BaseStage", "BaseSetBaseSet", duck), (UnityEngine.SceneManagement.SceneManager.GetActiveScene().name, Added(),
            GeneralManager.Instance.Ducks[1].GetComponent<DuckManager>().duckID));

        File.Move(Path.Combine(DataPath, "SaveSlot1.sav"), Path.Combine(DataPath, "SaveSlot.sav")); // an old save's name
        // ConvertSave turns the old file name into slot 0, which then exists until deleted.
        SaveSystem.ConvertSave(); Assert.True(SaveSystem.SaveExists(0) && SaveSystem.CheckSaves()); SaveSystem.Delete(0); Assert.False(SaveSystem.SaveExists(0));
        DucksFile ducks = Saves.instance.GetDucks(); // the collection file
        // The collection file keeps its list through Save and Load.
        ducks.ducksFound.Add("D2"); ducks.Save(); ducks.Load(); Assert.Equal("D2", ducks.ducksFound.Last());
        // The file has a save name and uses the same formatter but holds a Hashtable.
        using (FileStream other = File.Create(Path.Combine(DataPath, "SaveSlot2.sav"))) new BinaryFormatter().Serialize(other, new System.Collections.Hashtable());
        var notASave = new GameData(); Assert.Throws<SerializationException>(() => SaveSystem.Load(ref notASave, 2)); // a file of another type is refused
    }

    [Fact]
    public void SetAndDlcTogglesFollowOwnership()
    {
        DLCManager dlc = DlcMenu(out SetToggle[] t);
        foreach (SetToggle s in t) s.GetToggle().onValueChanged.AddListener(s.Set); // as the menu scene wires them
        // Only the base set is added at first.
        dlc.PopulateDLCs(); Assert.Equal("BaseBase", Added());
        SetsManager.instance.AddSet("Gone"); SetsManager.instance.RemoveSet("Gone"); Assert.Equal("BaseBase", Added()); // a set no longer in the game
        // With no seasonal duck found the seasonal toggle is hidden; the unowned Winter set shows
        // its store button, hides its toggle, and CheckDLC reports false.
        Assert.Equal((false, true, false, false), (t[1].gameObject.activeSelf, On(t[2], 1), On(t[2], 0), dlc.CheckDLC(DLCs.DLC1)));
        // The store request names app 1001; finding SeasonDuck is what lets the seasonal toggle
        // show, already on.
        t[2].OpenStore(); Assert.Equal(1001u, SteamFriends.StorePagesRequested.Single().m_AppId); Saves.instance.GetDucks().ducksFound.Add("SeasonDuck");
        dlc.PopulateDLCs(); Assert.True(t[1].gameObject.activeSelf && t[1].GetToggle().isOn); // a seasonal duck was found
        // Turning the base toggle off leaves only the seasonal set added.
        t[0].GetToggle().isOn = false; Assert.Equal("SeasonSeason", Added());

        SteamApps.MarkDlcInstalled(new AppId_t(1001)); // owned now
        // Once owned, the store button hides, the Winter toggle is on, and CheckDLC runs its
        // callback without another store request.
        dlc.PopulateDLCs(); bool went = false; dlc.CheckDLC(DLCs.DLC1, () => went = true);
        Assert.Equal((false, true, true, 1), (On(t[2], 1), t[2].GetToggle().isOn, went, SteamFriends.StorePagesRequested.Count));
    }

    [Fact]
    public void StagesAreBrowsedChosenAndLoaded()
    {
        // Locale keys Base and Winter give the stage names Pool and Winter.
        DLCManager dlc = DlcMenu(out _); Mixers(); AddLocale("en-US", "Base", "Pool", "Winter", "Winter");
        GameObject menu = Node("Menu", null, typeof(StageManager), typeof(StageSelector));
        // The bar starts empty, so a full bar shows loading finished.
        Image bar = Set(UI<Image>(menu), "m_FillAmount", 0f), image = UI<Image>(menu);
        // Each stage takes the DLC bound to its set, so Winter counts as locked until owned.
        var list = new[] { "Base", "Winter" }.Select(id => Set(ScriptableObject.CreateInstance<Stage>(), "stageID", id, "sceneAsset",
            new AssetReference(id), "boundDLC", SetsManager.instance.GetSet(id).GetBoundDLC(), "stageName", new LocalizedString("UI", id)));
        var stages = Set(menu.GetComponent<StageManager>(), "stages", list.ToList(), "duckLoading", UI<Image>(menu), "barLoading", bar, "duckEndPosition", menu.transform);
        Text name = UI<Text>(menu); Color gray = new Color(0.5f, 0.5f, 0.5f);
        var sel = Set(menu.GetComponent<StageSelector>(), "dlcManager", dlc, "stageNameText", name, "stagePreviewImage", image, "stageUnlocked", Color.white, "stageLocked", gray);
        int clicks = 0; sel.OnClick.AddListener(() => clicks++); menu.SetActive(true); Step(); sel.AdvanceStage(); sel.AdvanceStage();
        Assert.Equal(("Winter", gray), (name.text, image.color));
        sel.SetStage(); // locked: the store page instead
        // A locked stage raises no OnClick, sets no next stage and requests app 1001.
        Assert.Equal((0, null, 1001u), (clicks, stages.NextStage, SteamFriends.StorePagesRequested.Single().m_AppId));
        // Back on Base: white as unlocked, one click, and Base chosen as the next stage.
        sel.BackStage(); sel.SetStage(); Assert.Equal(("Pool", Color.white, 1, "Base"), (name.text, image.color, clicks, stages.NextStage));

        // Loading fills the bar, stores the stage ID in the save, builds the registered scene and
        // destroys the menu, while AudioMixers survives.
        bool built = false; Addressables.RegisterScene("Base", "BaseStage", () => built = true); stages.LoadNextStage(); Run(0.1f);
        Assert.Equal((1f, "Base", true, false, true), (bar.fillAmount, Saves.instance.GetSave().stageID, built, (bool)menu, (bool)AudioMixers.instance));
    }

    [Fact]
    public void ScrollHoverAndTypedText()
    {
        GameObject list = Node("List", null, typeof(ScrollRect), typeof(ScrollRectAutoScroll), typeof(UnityEngine.EventSystems.EventSystem));
        // The content is a RectTransform child holding five buttons.
        var content = new GameObject("Content", typeof(RectTransform)); content.transform.SetParent(list.transform, false);
        for (int i = 0; i < 5; i++) UI<Button>(content);
        ScrollRect rect = Set(list.GetComponent<ScrollRect>(), "content", content.transform);
        GameObject typer = Node("Typer", null, typeof(Text), typeof(TextComposer)); Text typed = typer.GetComponent<Text>();
        Set(typer.GetComponent<TextComposer>(), "targetText", typed, "strings", new[] { "Hi", "Yo" }, "composeOnEnable", true); list.SetActive(true);
        typer.SetActive(true); Step(); content.transform.GetChild(2).GetComponent<Button>().Select();
        // Five buttons at two per row make three rows, and the selected third button sits in the
        // middle one.
        Set(list.GetComponent<ScrollRectAutoScroll>(), "numColumns", 2).UpdateElement(); Assert.Equal(0.5f, rect.verticalNormalizedPosition); // row 1 of rows 0-2
        // Compose on enable types Hi first, then replaces it with Yo.
        Run(0.12f); Assert.Equal("Hi", typed.text); Run(0.6f); Assert.Equal("Yo", typed.text);
        // Changing TextToCompose while Ab is being typed switches to Cd, which is what remains.
        var composer = typer.GetComponent<TextComposer>(); composer.TextToCompose = "Ab"; Run(0.06f); composer.TextToCompose = "Cd"; Run(0.12f);
        Assert.Equal("Cd", typed.text);

        // The hover swaps the cooldown bar for a counter child.
        PoolScene scene = Pool(); GameObject bar = scene.Cooldown.transform.parent.gameObject, counter = Node("Count", scene.Counter.transform);
        var hover = Set(scene.Counter.gameObject.AddComponent<ShowCounterButton>(), "toHide", bar, "toShow", counter); hover.OnPointerEnter(null);
        // Leaving restores the bar, but once Y has stopped spawning the bar stays hidden after the
        // pointer leaves.
        hover.OnPointerExit(null); Assert.Equal((false, true), (counter.activeSelf, bar.activeSelf)); Press(KeyCode.Y); // spawning stopped: the bar stays off
        hover.OnPointerEnter(null); Assert.Equal((true, false), (counter.activeSelf, bar.activeSelf)); hover.OnPointerExit(null); Assert.False(bar.activeSelf);
    }

    [Fact]
    public void ScreenshotOnPShowsGhosts()
    {
        // HOME points at DataPath and is restored in finally; the photo folder is created under it
        // first.
        string home = Environment.GetEnvironmentVariable("HOME"); Environment.SetEnvironmentVariable("HOME", DataPath); // photos go to its Pictures
        Directory.CreateDirectory(Path.Combine(DataPath, "Pictures"));
        try
        {
            // The stored photo number starts at 4.
            PlayerPrefs.SetInt("numfoto", 4); PoolScene s = Pool(); GameObject ghost = Node("Ghost", null, typeof(MeshRenderer), typeof(GhostDuck));
            MeshRenderer mesh = ghost.GetComponent<MeshRenderer>(); Set(ghost.GetComponent<GhostDuck>(), "meshRenderer", mesh);
            // The ghost's renderer is off after the first frame; a photo raises the number to 5
            // and, with ducks disabled after the shot, leaves the ghost hidden.
            ghost.SetActive(true); Step(); Assert.False(mesh.enabled); Press(KeyCode.P); Assert.Equal((5, false), (PlayerPrefs.GetInt("numfoto"), mesh.enabled));
            s.Camera.GetComponent<screenshot>().DisableDucksAfterScreenShoot = false; // as the cyborg view does
            // The log line gives the written path; the second photo is photo6.png, and this time
            // the ghost renderer stays on.
            Press(KeyCode.P); string file = Log.Last().Substring("Took screenshot to: ".Length);
            Assert.Equal((true, "photo6.png"), (mesh.enabled, file.Split('\\').Last()));
            Assert.Equal(new byte[] { 137, 80, 78, 71 }, File.ReadAllBytes(file).Take(4));
        }
        finally { Environment.SetEnvironmentVariable("HOME", home); }
    }

    [Fact]
    public void SteamUserNotLoggedWithoutSteam()
    {
        // Without Steam running, the script logs nothing in its first frame.
        Node("Steam", null, typeof(SteamScript)).SetActive(true); Step(); Assert.Empty(Log);
    }
}
