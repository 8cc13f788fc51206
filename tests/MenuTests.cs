using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Steamworks;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.Audio;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.Localization;
using UnityEngine.Localization.Settings;
using UnityEngine.UI;
using Xunit;
using static PoolScene;
using AM = AchievementsManager;

public class MenuTests : EngineTest
{
    static Saves MakeSaves()
    {
        GameObject g = Node("Saves", null, typeof(SaveFile), typeof(SettingsFile), typeof(DucksFile), typeof(Saves));
        Set(g.GetComponent<Saves>(), "gameSave", g.GetComponent<SaveFile>(), "settingsSave", g.GetComponent<SettingsFile>(), "ducksSave", g.GetComponent<DucksFile>());
        g.SetActive(true);
        return Saves.instance;
    }

    static AudioMixer Mixers()
    {
        var m = new AudioMixer();
        foreach (string p in new[] { "MusicVolume", "SFXVolume", "SFX2Volume" }) m.ExposeParameter(p);
        GameObject g = Node("AudioMixers", null, typeof(AudioMixers));
        Set(g.GetComponent<AudioMixers>(), "musicMixer", new AudioMixerGroup(m, "M"), "sfxMixer", new AudioMixerGroup(m, "S"), "sfx2Mixer", new AudioMixerGroup(m, "S2"));
        g.SetActive(true);
        return m;
    }

    static Locale AddLocale(string code, params string[] kv)
    {
        var l = new Locale(code);
        for (int i = 0; i < kv.Length; i += 2) l.AddEntry("UI", kv[i], kv[i + 1]);
        LocalizationSettings.AvailableLocales.Locales.Add(l);
        return l;
    }

    static T UI<T>(GameObject parent) where T : Component => Node("UI", parent.transform, typeof(T)).GetComponent<T>();
    static float Vol(AudioMixer m, string p) { m.GetFloat(p, out float v); return v; }
    static DLC Dlc() => Set(ScriptableObject.CreateInstance<DLC>(), "dlc", DLCs.DLC1, "steamAppId", 1001u);
    static DuckSet MakeSet(string id, DLC dlc = null) => Set(ScriptableObject.CreateInstance<DuckSet>(), "setID", id, "boundDLC", dlc,
        "commonDucks", new List<DuckEntry> { new DuckEntry { duckID = id + "Duck" } });
    static bool Store(SetToggle t) => t.transform.GetChild(1).gameObject.activeSelf;
    static Type Nested(string n) => typeof(DLCManager).GetNestedType(n, System.Reflection.BindingFlags.NonPublic);
    static object Entry(SetToggle t) => Set(Activator.CreateInstance(Nested("DLCUIToggles")), "dlcID", DLCs.DLC1, "dlcToggle", t);

    // The set menu: toggles (child 0 the toggle, child 1 the store button) of the base set, the seasonal set and a set bound to DLC 1001.
    static DLCManager DlcMenu(out SetToggle[] t)
    {
        MakeSaves();
        DLC dlc = Dlc();
        GameObject g = Node("SetsManager", null, typeof(SetsManager)), menu = Node("DLCMenu", null, typeof(DLCManager));
        Set(g.GetComponent<SetsManager>(), "duckSets", new List<DuckSet> { MakeSet("Base"), MakeSet("Season"), MakeSet("Winter", dlc) });
        t = new[] { "Base", "Season", "Winter" }.Select(id =>
        {
            GameObject o = Node(id, menu.transform);
            var s = Set(o.AddComponent<SetToggle>(), "toggleSelector", UI<Toggle>(o), "storeButton", UI<Button>(o));
            s.setID = id;
            return s;
        }).ToArray();
        Array toggles = Array.CreateInstance(Nested("DLCUIToggles"), 1);
        toggles.SetValue(Entry(t[2]), 0);
        Set(menu.GetComponent<DLCManager>(), "supportedDLCs", new List<DLC> { dlc }, "baseSet", Entry(t[0]), "seasonalSetToggle", t[1],
            "seasonalSet", SetsManager.instance.GetSet("Season"), "toggles", toggles, "stages", Array.CreateInstance(Nested("DLCUIStage"), 0));
        g.SetActive(true);
        menu.SetActive(true);
        return menu.GetComponent<DLCManager>();
    }

    [Fact]
    public void AchievementsUnlockOnceReachTargetsLoadFromTheStoreAndClear()
    {
        AM.NumDucks = 4;
        AM.Init();
        AM.UnlockAchievement(AchievementType.Bee);
        AM.UnlockAchievement(AchievementType.Bee);
        for (int i = 0; i < 3; i++) AM.OnDuckCollected();
        Assert.Equal(new[] { "Achievement: Bee", "Achievement: Collected_3" }, Log);
        AM.OnDuckCollected();
        Assert.Equal((true, false), (AM.IsDone(AchievementType.Collected_All), AM.IsDone(AchievementType.Collected_20)));
        EngineHost.Reset(); // a new session reads the store
        AM.Init();
        Assert.True(AM.IsDone(AchievementType.Bee));
        AM.ClearAll();
        AM.Init();
        Assert.False(AM.IsDone(AchievementType.Bee));
    }

    [Fact]
    public void MixersRouteSourcesAndFade()
    {
        AudioMixer mixer = Mixers();
        GameObject src = Node("Source", null, typeof(AudioSource), typeof(AssignMixer), typeof(AudioMixerController));
        GameObject group = Node("Group", null, typeof(AudioSource), typeof(AudioSource), typeof(AudioSourcesController));
        Set(src.GetComponent<AssignMixer>(), "audioType", AssignMixer.AudioType.Music);
        AudioSource[] s = group.GetComponents<AudioSource>();
        (s[0].volume, s[1].volume) = (0.8f, 0.4f);
        var sources = Set(group.GetComponent<AudioSourcesController>(), "audioSources", s, "LoadVolumesOnAwake", true, "SetZeroVolumesOnAwake", true);
        src.SetActive(true);
        group.SetActive(true);
        EngineHost.Step();
        Assert.Equal((0f, AudioMixers.instance.musicMixer), (s[0].volume, src.GetComponent<AudioSource>().outputAudioMixerGroup));
        var fade = src.GetComponent<AudioMixerController>();
        mixer.SetFloat("SFXVolume", -10f);
        fade.StartFadeDown(1f);
        EngineHost.Run(0.5f);
        Assert.InRange(Vol(mixer, "SFXVolume"), -130f, -20f);
        EngineHost.Run(0.6f);
        Assert.Equal((Mathf.Log(0.001f) * 20f, false), (Vol(mixer, "SFXVolume"), fade.enabled));
        fade.StartFadeUp(1f);
        sources.StartFadeUp(1f);
        EngineHost.Run(1.1f);
        Assert.Equal((-10f, 0.8f, 0.4f), (Vol(mixer, "SFXVolume"), s[0].volume, s[1].volume));
        sources.StartFadeDown(0.5f);
        EngineHost.Run(0.6f);
        Assert.Equal((0f, 0f), (s[0].volume, s[1].volume));
    }

    [Fact]
    public void SettingsLoadIntoTheMenuAndEachChangeIsSaved()
    {
        SettingsFile f = MakeSaves().GetSettings();
        AudioMixer mixer = Mixers();
        Locale it = AddLocale("it-IT");
        LocalizationSettings.AvailableLocales.Locales.Insert(0, new Locale("en-US"));
        (f.musicVolume, f.sfxVolume, f.windowed, f.showNamed, f.cinematicCameraFix, f.cinematicCamera, f.resIndex, f.vSyncIndex, f.languageIndex) =
            (0.5f, 0.25f, true, false, true, false, 1, 0, 1);
        f.Save();
        GameObject menu = Node("Settings", null, typeof(SettingsManager));
        var m = menu.GetComponent<SettingsManager>();
        Toggle[] t = new[] { "fullscreen", "showNames", "cinematicCamera" }.Select(n =>
        {
            GameObject g = Node(n, menu.transform, typeof(Toggle), typeof(CustomToggle));
            Set(g.GetComponent<CustomToggle>(), "toggle", g.GetComponent<Toggle>(), "onGraphic", Node("On", g.transform), "offGraphic", Node("Off", g.transform));
            return Set(m, n + "Toggle", g.GetComponent<Toggle>(), n + "CustomToggle", g.GetComponent<CustomToggle>()) && g.GetComponent<Toggle>();
        }).ToArray();
        Slider music = UI<Slider>(menu), sfx = UI<Slider>(menu);
        Dropdown res = UI<Dropdown>(menu), vsync = UI<Dropdown>(menu);
        vsync.AddOptions(new List<string> { "Off", "On" });
        vsync.value = 1;
        Set(m, "musicSlider", music, "sfxSlider", sfx, "resolutionsDropdown", res, "vSyncDropdown", vsync);
        menu.SetActive(true);
        EngineHost.Run(0.05f);
        Assert.Equal((0.5f, 0.25f, "1600x900@60Hz", 0), (music.value, sfx.value, res.options[res.value].text, vsync.value));
        Assert.Equal((Mathf.Log(0.5f) * 20f, Mathf.Log(0.25f) * 20f), (Vol(mixer, "MusicVolume"), Vol(mixer, "SFX2Volume")));
        Assert.Equal((true, false, false, true), (t[0].isOn, t[1].isOn, t[2].isOn, t[1].transform.GetChild(1).gameObject.activeSelf));
        Assert.Same(it, LocalizationSettings.SelectedLocale);

        m.SetMusicVolume(1f);
        m.SetSFXVolume(0.5f);
        m.SetFullscreen(false);
        m.SetNames(true);
        m.SetCinematicCamera(true);
        m.SetResolution(0);
        m.SetVsync(1);
        Assert.Equal((0f, true, 1280, 1), (Vol(mixer, "MusicVolume"), Screen.fullScreen, Screen.width, QualitySettings.vSyncCount));
        var d = new SettingsData();
        SaveSystem.LoadSettings(ref d);
        Assert.Equal((1f, 0.5f, false, true, true, 0, 1), (d.musicVolume, d.sfxVolume, d.windowed, d.showNamed, d.cinematicCamera, d.resIndex, d.vSyncIndex));
    }

    [Fact]
    public void SavedGameIsListedInItsSlotAndLoadedFromIt()
    {
        SaveFile save = MakeSaves().GetSave();
        AddLocale("en-US", "winter", "Winter Pool", "empty", "Empty");
        GameObject g = Node("Slot", null, typeof(SaveSlot));
        Text[] texts = { UI<Text>(g), UI<Text>(g), UI<Text>(g) };
        GameObject[] screens = { Node("Slots", g.transform), Node("Menu", g.transform), Node("Loading", g.transform) };
        screens[2].SetActive(false);
        var names = ScriptableObject.CreateInstance<StageName>();
        names.stages = new[] { Set(new StageName.StagesNames(), "stageID", "WinterStage", "stageName", new LocalizedString("UI", "winter")) };
        var slot = Set(g.GetComponent<SaveSlot>(), "saveSlot", 2, "emptyString", new LocalizedString("UI", "empty"), "saveTime", texts[0], "saveMap", texts[1],
            "savedDucks", texts[2], "stageNames", names, "screenToDeactivate", screens[0], "screenToDeactivate2", screens[1], "screenToActivate", screens[2]);
        slot.LoadButton = new UnityEvent<int>();
        slot.LoadButton.AddListener(save.Load); // as the menu scene wires it
        g.SetActive(true);
        slot.Populate(); // nothing saved in this slot yet
        slot.PressLoad();
        Assert.Equal(("", "Empty", "", false, false), (texts[0].text, texts[1].text, texts[2].text, screens[2].activeSelf, save.isLoading));

        (save.inSceneDucks, save.maxDucks, save.stageID, save.spawnCounter) = (new List<string> { "Duck2Classic", "Duck3Pirate" }, 4, "WinterStage", 42f);
        save.Save(2);
        slot.Populate();
        Assert.InRange(DateTime.Parse(texts[0].text, CultureInfo.GetCultureInfo("en-US")), DateTime.Now.AddMinutes(-2), DateTime.Now);
        Assert.Equal(("Winter Pool", "3/5"), (texts[1].text, texts[2].text));
        (save.inSceneDucks, save.stageID) = (new List<string>(), null);
        slot.PressLoad();
        Assert.Equal((false, false, true), (screens[0].activeSelf, screens[1].activeSelf, screens[2].activeSelf));
        Assert.Equal((true, "WinterStage", 42f, 2), (save.isLoading, save.stageID, save.spawnCounter, save.inSceneDucks.Count));
    }

    [Fact]
    public void SaveFilesAreCheckedConvertedDeletedAndKeepTheirValues()
    {
        Saves saves = MakeSaves();
        Assert.False(SaveSystem.CheckSaves());
        saves.GetSave().Save(1); // without a stage, as old saves are
        var data = new GameData();
        SaveSystem.Load(ref data, 1);
        Assert.Equal("BaseStage", data.stageID);
        File.Move(Path.Combine(DataPath, "SaveSlot1.sav"), Path.Combine(DataPath, "SaveSlot.sav"));
        Assert.False(SaveSystem.CheckSaves());
        SaveSystem.ConvertSave();
        Assert.True(SaveSystem.SaveExists(0) && SaveSystem.CheckSaves());
        SaveSystem.Delete(0);
        Assert.False(SaveSystem.SaveExists(0));

        DucksFile ducks = saves.GetDucks();
        ducks.Load();
        string code = ducks.GetDecryptedCode();
        Assert.Matches("^[0-9]{4}$", code);
        ducks.ducksFound.Add("Duck2Classic");
        ducks.SetDuckName("Duck2Classic", "Bob");
        ducks.SetDuckName("Duck2Classic", "Rob");
        ducks.Save();
        ducks.ducksFound.Clear();
        ducks.Load();
        Assert.Equal(("Duck2Classic", 1, "Rob", code), (ducks.ducksFound.Single(), ducks.duckNames.Count, ducks.GetDuckName("Duck2Classic"), ducks.GetDecryptedCode()));

        SettingsFile s = saves.GetSettings();
        s.musicVolume = 0.3f;
        s.Load();
        Assert.Equal((1f, -1, true), (s.musicVolume, s.resIndex, s.cinematicCamera));
        foreach (bool on in new[] { true, false }) // a file from before the fix turns the cinematic camera back on
        {
            s.cinematicCamera = false;
            s.Save();
            s.Load();
            Assert.Equal(on, s.cinematicCamera);
        }
    }

    [Fact]
    public void SetTogglesAddAndRemoveSetsAndDlcTogglesAreLockedWithoutOwnership()
    {
        DLCManager dlc = DlcMenu(out SetToggle[] t);
        var counts = new List<int>();
        SetsManager.instance.OnModifiedSets += l => counts.Add(l.Count);
        foreach (SetToggle s in t) s.GetToggle().onValueChanged.AddListener(s.Set); // as the menu scene wires them
        dlc.PopulateDLCs();
        Assert.Equal(("Base", "Base"), (SetsManager.instance.GetAddedSets().Single().GetID(), Saves.instance.GetSave().sets.Single()));
        Assert.Equal((false, true, false, false), (t[1].gameObject.activeSelf, Store(t[2]), t[2].GetToggle().gameObject.activeSelf, dlc.CheckDLC(DLCs.DLC1)));
        t[2].OpenStore();
        Assert.Equal(1001u, SteamFriends.StorePagesRequested.Single().m_AppId);
        Saves.instance.GetDucks().ducksFound.Add("SeasonDuck");
        dlc.PopulateDLCs();
        Assert.True(t[1].gameObject.activeSelf && t[1].GetToggle().isOn); // a seasonal duck was found
        t[0].GetToggle().isOn = false;
        Assert.Equal("Season", Saves.instance.GetSave().sets.Single());
        Assert.Equal(new[] { 1, 1, 0, 1, 2, 1 }, counts);
    }

    [Fact]
    public void OwnedDlcShowsItsSetAndLetsItThrough()
    {
        SteamApps.MarkDlcInstalled(new AppId_t(1001));
        DLCManager dlc = DlcMenu(out SetToggle[] t);
        dlc.PopulateDLCs();
        bool went = false;
        dlc.CheckDLC(DLCs.DLC1, () => went = true);
        Assert.Equal((false, true, true, 0), (Store(t[2]), t[2].GetToggle().isOn, went, SteamFriends.StorePagesRequested.Count));
    }

    static Stage MakeStage(string id, DLC dlc) =>
        Set(ScriptableObject.CreateInstance<Stage>(), "stageID", id, "sceneAsset", new AssetReference(id), "boundDLC", dlc, "stageName", new LocalizedString("UI", id));

    [Fact]
    public void StagesAreBrowsedTintedChosenAndLoadedWithTheLoadingBar()
    {
        Saves saves = MakeSaves();
        Mixers();
        AddLocale("en-US", "BaseStage", "Pool", "WinterStage", "Winter");
        DLC dlc = Dlc();
        GameObject dlcMenu = Node("DLC", null, typeof(DLCManager)), menu = Node("StageMenu", null, typeof(StageManager), typeof(StageSelector));
        Set(dlcMenu.GetComponent<DLCManager>(), "supportedDLCs", new List<DLC> { dlc });
        Image duck = UI<Image>(menu), bar = UI<Image>(menu), preview = UI<Image>(menu);
        bar.fillAmount = 0f;
        Transform end = Node("End", menu.transform).transform;
        end.position = new Vector3(10f, 0f, 0f);
        StageManager stages = Set(menu.GetComponent<StageManager>(), "stages", new List<Stage> { MakeStage("BaseStage", null), MakeStage("WinterStage", dlc) },
            "duckLoading", duck, "barLoading", bar, "duckEndPosition", end);
        Text name = UI<Text>(menu);
        var sel = Set(menu.GetComponent<StageSelector>(), "dlcManager", dlcMenu.GetComponent<DLCManager>(), "stageNameText", name,
            "stagePreviewImage", preview, "stageUnlocked", Color.white, "stageLocked", Color.gray);
        int clicks = 0;
        sel.OnClick.AddListener(() => clicks++);
        dlcMenu.SetActive(true);
        menu.SetActive(true);
        EngineHost.Step();
        Assert.Equal(("Pool", Color.white), (name.text, preview.color));
        sel.AdvanceStage();
        sel.AdvanceStage();
        Assert.Equal(("Winter", Color.gray), (name.text, preview.color));
        sel.SetStage(); // locked: the store page instead
        Assert.Equal((0, null, 1001u), (clicks, stages.NextStage, SteamFriends.StorePagesRequested.Single().m_AppId));
        sel.BackStage();
        sel.SetStage();
        Assert.Equal((1, "BaseStage"), (clicks, stages.NextStage));

        bool built = false;
        Addressables.RegisterScene("BaseStage", "BaseStage", () => built = true);
        stages.LoadStage(stages.NextStage);
        EngineHost.Run(0.1f);
        Assert.Equal((1f, end.position, "BaseStage"), (bar.fillAmount, duck.transform.position, saves.GetSave().stageID));
        Assert.Equal((true, "BaseStage", false), (built, UnityEngine.SceneManagement.SceneManager.GetActiveScene().name, (bool)menu));
        Assert.True(Saves.instance == saves && AudioMixers.instance); // the persistent managers stay
    }

    [Fact]
    public void ScrollFollowsTheSelectedItemAndCounterHoverAndTypedText()
    {
        GameObject list = Node("List", null, typeof(ScrollRect), typeof(ScrollRectAutoScroll), typeof(EventSystem));
        var content = new GameObject("Content", typeof(RectTransform));
        content.transform.SetParent(list.transform, false);
        var buttons = new List<Button>();
        foreach (int count in new[] { 5, 3 })
        {
            GameObject page = Node("Page", content.transform);
            for (int i = 0; i < count; i++) buttons.Add(UI<Button>(page));
        }
        ScrollRect rect = list.GetComponent<ScrollRect>();
        rect.content = (RectTransform)content.transform;
        var scroll = list.GetComponent<ScrollRectAutoScroll>();
        scroll.numColumns = 2;
        GameObject typer = Node("Typer", null, typeof(Text), typeof(TextComposer));
        Text typed = typer.GetComponent<Text>();
        Set(typer.GetComponent<TextComposer>(), "targetText", typed, "strings", new[] { "Hi", "Yo" }, "composeOnEnable", true);
        list.SetActive(true);
        typer.SetActive(true);
        EngineHost.Step();
        buttons[4].Select();
        scroll.UpdateElement();
        Assert.Equal(1f / 3f, rect.verticalNormalizedPosition, 4); // row 2 of rows 0-3
        scroll.ChooseNewPage(0);
        scroll.UpdateElement();
        Assert.Equal(0f, rect.verticalNormalizedPosition); // the page's last row
        EngineHost.Run(0.12f);
        Assert.Equal("Hi", typed.text);
        EngineHost.Run(0.6f);
        Assert.Equal("Yo", typed.text);
        typer.SetActive(false);
        Assert.Equal("", typed.text);

        PoolScene scene = Pool();
        GameObject bar = scene.Cooldown.transform.parent.gameObject, counter = Node("Count", scene.Counter.transform);
        var hover = Set(scene.Counter.gameObject.AddComponent<ShowCounterButton>(), "toHide", bar, "toShow", counter);
        hover.OnPointerEnter(null);
        Assert.Equal((true, false), (counter.activeSelf, bar.activeSelf));
        hover.OnPointerExit(null);
        Assert.Equal((false, true), (counter.activeSelf, bar.activeSelf));
        Press(KeyCode.Y); // spawning stopped: the bar stays hidden
        hover.OnPointerEnter(null);
        hover.OnPointerExit(null);
        Assert.False(bar.activeSelf);
    }

    [Fact]
    public void PressingPSavesAPngPhotoCountsItAndShowsGhostsForTheShot()
    {
        string home = Environment.GetEnvironmentVariable("HOME");
        Environment.SetEnvironmentVariable("HOME", DataPath); // the photo goes under the home's Pictures
        Directory.CreateDirectory(Path.Combine(DataPath, "Pictures"));
        try
        {
            PlayerPrefs.SetInt("numfoto", 4);
            GameObject cam = Node("Main Camera", null, typeof(Camera), typeof(AudioSource), typeof(screenshot));
            GameObject ghost = Node("Ghost", null, typeof(MeshRenderer), typeof(GhostDuck));
            cam.tag = "MainCamera";
            MeshRenderer mesh = ghost.GetComponent<MeshRenderer>();
            Set(ghost.GetComponent<GhostDuck>(), "meshRenderer", mesh);
            cam.SetActive(true);
            ghost.SetActive(true);
            EngineHost.Step();
            Press(KeyCode.P);
            Assert.Equal((5, false), (PlayerPrefs.GetInt("numfoto"), mesh.enabled));
            cam.GetComponent<screenshot>().DisableDucksAfterScreenShoot = false; // as the cyborg view does
            Press(KeyCode.P);
            Assert.True(mesh.enabled);
            string file = Log.Last().Substring("Took screenshot to: ".Length);
            Assert.EndsWith("photo6.png", file);
            byte[] png = File.ReadAllBytes(file); // PNG signature, width 3840
            Assert.Equal(new byte[] { 137, 80, 78, 71, 0, 0, 15, 0 }, png.Take(4).Concat(png.Skip(16).Take(4)));
        }
        finally { Environment.SetEnvironmentVariable("HOME", home); }
    }

    [Fact]
    public void SteamUserIsNotLoggedWithoutSteamRunning()
    {
        Node("Steam", null, typeof(SteamScript)).SetActive(true);
        EngineHost.Step();
        Assert.Empty(Log);
    }
}
