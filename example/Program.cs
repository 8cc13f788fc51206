// The start: plays the host's part that Unity plays for the game. It builds the pool scene from the game's
// own classes, wired as the scene file would wire them, then runs the player loop on typed lines.
using System;
using System.Collections.Generic;
using System.Globalization;
using Enviro;
using HighlightPlus;
using Suimono.Core;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.Audio;
using UnityEngine.UI;

/// <summary>
/// Holds what the builders hand on, so that Main and Status can reach the managers, camera, UI and
/// prefabs after the scene is built.
/// </summary>
public class PoolScene
{
    /// <summary>
    /// Each row is a rarity: row 0 becomes commonDucks, row 1 rareDucks and row 2 superRareDucks in
    /// Menu. Every id here also gets a prefab and a duck book entry.
    /// </summary>
    public static readonly string[][] SetDucks =
    {
        new[] { "Duck2Classic", "Duck3Pirate" }, new[] { "Duck22Psichedelic" }, new[] { "Duck26BW" },
    };

    public GameObject Prefabs, GeneralObject, Rig, Camera, HighlightObject, Ufo;
    public GeneralManager General;
    public DuckManager BaseDuck;
    public DuckSet BaseSet;
    public DuckUIManager Book;
    public Saves Saves;
    public Text Counter;
    public Image Cooldown;
    public AudioSource[] Music;
    public AudioMixer Mixer;
    public List<Hotspot> Hotspots = new List<Hotspot>();
    public Dictionary<string, GameObject> DuckPrefabs = new Dictionary<string, GameObject>();

    // Every root is built inactive, its serialized fields are set, then it is switched on, as a scene loads.
    public static GameObject Node(string name, Transform parent = null, params Type[] components)
    {
        var go = new GameObject(name);
        // Only a root is switched off. A child stays active itself but is inactive in the
        // hierarchy while its root is off, so its components wait as well. SetParent with false
        // keeps the child's local position, as if it had been made under the parent.
        if (parent == null) go.SetActive(false);
        else go.transform.SetParent(parent, false);
        foreach (Type t in components) go.AddComponent(t);
        return go;
    }

    /// <summary>
    /// Takes field names and values in turn: Set(x, "a", 1, "b", 2) sets a, then b, through
    /// EngineHost.Set, and returns x so that calls can be chained. An odd count throws
    /// IndexOutOfRangeException at the last name, and a name that is not a string throws
    /// InvalidCastException.
    /// </summary>
    public static T Set<T>(T target, params object[] fieldsAndValues)
    {
        for (int i = 0; i < fieldsAndValues.Length; i += 2) EngineHost.Set(target, (string)fieldsAndValues[i], fieldsAndValues[i + 1]);
        return target;
    }

    /// <summary>
    /// Makes a mono clip at 44100 Hz that is not streamed. The sample count is truncated, so 0.5 s
    /// gives 22050 samples.
    /// </summary>
    public static AudioClip Clip(string name, float seconds = 0.5f) => AudioClip.Create(name, (int)(44100 * seconds), 1, 44100, false);

    // A duck as the prefabs have it: child 0 quacks, child 1 is the name label, children 2-6 the buoyancy points
    // (6 the head), child 7 the splash.
    public static GameObject Duck(string id, Type behaviour, Transform parent, DuckSet set)
    {
        // The duck is made before its children, so their indices follow the order of the Node
        // calls below. It stays inactive while its fields are set, either as a root or under the
        // inactive Prefabs.
        GameObject duck = Node(id, parent, typeof(Rigidbody), typeof(ConstantForce), typeof(AudioSource), typeof(BoxCollider));
        duck.tag = "duck";
        duck.layer = LayerMask.NameToLayer("Entity");
        duck.GetComponent<Rigidbody>().drag = 1f; // the water's drag, as the prefabs have it
        Node("Quack", duck.transform, typeof(AudioSource));
        TextMesh label = Node("Name", duck.transform, typeof(TextMesh)).GetComponent<TextMesh>();
        // The five points Buoy0 to Buoy4 take child slots 2 to 6.
        for (int i = 0; i < 5; i++) Node("Buoy" + i, duck.transform, typeof(fx_buoyancy));
        GameObject splash = Node("Splash", duck.transform, typeof(ParticleSystem));
        // behaviour must be DuckManager or a subclass of it; anything else makes this cast throw
        // InvalidCastException.
        var manager = (DuckManager)duck.AddComponent(behaviour);
        // The three sounds go in the order Splash, Quack1, Quack2.
        Set(manager, "duckID", id, "set", set, "duckName", label, "SplashFX", splash,
            "DuckSounds", new[] { Clip("Splash"), Clip("Quack1"), Clip("Quack2") });
        // Only Duck22Psichedelic gets a QuackChanger, and it comes with its own Trip clip.
        if (id == "Duck22Psichedelic") Set(duck.AddComponent<QuackChanger>(), "newQuack", Clip("Trip"));
        return duck;
    }

    /// <summary>
    /// Builds in the order that a run loads scenes: first the menu's persistent objects, then the
    /// stage that uses them.
    /// </summary>
    public static PoolScene Build()
    {
        PoolScene s = Menu();
        s.BuildPool();
        return s;
    }

    // What the menu scene leaves for the stage it loads: the persistent managers and the assets.
    public static PoolScene Menu()
    {
        var s = new PoolScene();
        // Prefabs is never switched on. The duck prefabs under it stay inactive and their
        // behaviours never run; they are only handed out as assets.
        s.Prefabs = Node("Prefabs");
        UnityEngine.Object.DontDestroyOnLoad(s.Prefabs); // assets, not scene objects

        // The persistent managers.
        GameObject saves = Node("Saves", null, typeof(SaveFile), typeof(SettingsFile), typeof(DucksFile), typeof(Saves));
        s.Saves = Set(saves.GetComponent<Saves>(), "gameSave", saves.GetComponent<SaveFile>(),
            "settingsSave", saves.GetComponent<SettingsFile>(), "ducksSave", saves.GetComponent<DucksFile>());
        // One mixer backs all three groups. MusicVolume and SFXVolume are exposed on it by name.
        s.Mixer = new AudioMixer();
        foreach (string p in new[] { "MusicVolume", "SFXVolume" }) s.Mixer.ExposeParameter(p);
        GameObject mixers = Node("AudioMixers", null, typeof(AudioMixers));
        Set(mixers.GetComponent<AudioMixers>(), "musicMixer", new AudioMixerGroup(s.Mixer, "Music"),
            "sfxMixer", new AudioMixerGroup(s.Mixer, "SFX"), "sfx2Mixer", new AudioMixerGroup(s.Mixer, "SFX2"));
        s.BaseSet = ScriptableObject.CreateInstance<DuckSet>();
        // rarities[r] collects row r of SetDucks as DuckEntry items.
        var rarities = new List<DuckEntry>[3];
        for (int r = 0; r < 3; r++)
        {
            rarities[r] = new List<DuckEntry>();
            foreach (string id in SetDucks[r])
            {
                s.DuckPrefabs[id] = Duck(id, typeof(DuckManager), s.Prefabs.transform, s.BaseSet);
                // An AssetReference's RuntimeKey is the string it was made with. The duckRef built
                // on the next line therefore resolves through LoadAssetAsync to the prefab
                // registered here under the same id.
                Addressables.RegisterAsset(id, s.DuckPrefabs[id]);
                rarities[r].Add(new DuckEntry { duckID = id, duckRef = new AssetReference(id) });
            }
        }
        // Worked through: commonDucks gets Duck2Classic and Duck3Pirate, rareDucks gets
        // Duck22Psichedelic, and superRareDucks gets Duck26BW.
        Set(s.BaseSet, "setID", "BaseSet", "commonDucks", rarities[0], "rareDucks", rarities[1], "superRareDucks", rarities[2]);
        GameObject sets = Node("SetsManager", null, typeof(SetsManager));
        Set(sets.GetComponent<SetsManager>(), "duckSets", new List<DuckSet> { s.BaseSet });
        GameObject inventory = Node("InventoryManager", null, typeof(InventoryManager));
        Set(inventory.GetComponent<InventoryManager>(), "activeItems", new List<Item>());
        // Roots are switched on only after every field is set, so each component's start-up sees
        // its wiring. Prefabs is left off.
        foreach (GameObject root in new[] { saves, mixers, sets, inventory }) root.SetActive(true);
        s.Saves.GetSettings().Load(); // the menu scene loads the settings before the pool opens
        SetsManager.instance.AddSet(s.BaseSet); // the base set is always added
        return s;
    }

    // The pool scene, the stage that the menu loads.
    public void BuildPool()
    {
        PoolScene s = this;
        // The active scene is named BaseStage before any stage object is made.
        UnityEngine.SceneManagement.SceneManager.SetActiveSceneName("BaseStage");
        GameObject book = Node("DuckBook", null, typeof(DuckUIManager));
        s.Book = book.GetComponent<DuckUIManager>();
        // Duck1Base and Duck46Alien are in no rarity row. With the four set ducks the book has six
        // entries.
        var bookIds = new List<string> { "Duck1Base", "Duck46Alien" };
        foreach (string[] ids in SetDucks) bookIds.AddRange(ids);
        foreach (string id in bookIds)
        {
            GameObject entry = Node(id, book.transform, typeof(DuckUI));
            // An entry's children are Locked (0), Found (1) and Name (2).
            Set(entry.GetComponent<DuckUI>(), "duckID", id, "lockedGraphic", Node("Locked", entry.transform),
                "foundGraphic", Node("Found", entry.transform), "nameText", Node("Name", entry.transform, typeof(Text)).GetComponent<Text>());
            // Hides Found, so a new entry shows Locked and not Found.
            entry.transform.GetChild(1).gameObject.SetActive(false);
        }
        GameObject enviro = Node("Enviro", null, typeof(EnviroManager));
        s.Rig = Node("CameraRig", null, typeof(SmoothMouseLook));
        // The camera is a child of the rig, 1 up and 10 back in rig space. The rig's
        // SmoothMouseLook gets it as camTarget a few lines below.
        s.Camera = Node("Main Camera", s.Rig.transform, typeof(Camera), typeof(Suimono_UnderwaterFog), typeof(AudioSource), typeof(screenshot));
        // Camera.main looks for the MainCamera tag.
        s.Camera.tag = "MainCamera";
        s.Camera.GetComponent<AudioSource>().clip = Clip("Shutter");
        s.Camera.transform.localPosition = new Vector3(0f, 1f, -10f);
        Set(s.Rig.GetComponent<SmoothMouseLook>(), "camTarget", s.Camera);
        s.HighlightObject = Node("Highlight", null, typeof(HighlightManager));
        GameObject pool = Node("Pool", null, typeof(BoxCollider));
        pool.tag = "water";
        pool.GetComponent<BoxCollider>().isTrigger = true;
        // The trigger is 100 by 2 by 100, centred at y -1, so the water spans y -2 to 0 and x and
        // z from -50 to 50.
        Set(pool.GetComponent<BoxCollider>(), "size", new Vector3(100f, 2f, 100f), "center", new Vector3(0f, -1f, 0f));
        GameObject views = Node("Hotspots");
        // There are three hotspots. Index 0 keeps its defaults. Indexes 1 and 2 get a view
        // transform at x 10 and x 20 (y 3, z -8) and a zDistance of -6.
        for (int i = 0; i < 3; i++)
        {
            var spot = new Hotspot { IsClickable = true };
            if (i > 0)
            {
                Transform at = Node("View" + i, views.transform).transform;
                at.position = new Vector3(i * 10f, 3f, -8f);
                Set(spot, "position", at, "zDistance", -6f);
            }
            s.Hotspots.Add(spot);
        }
        GameObject ui = Node("UI");
        s.Counter = Node("DucksCounter", ui.transform, typeof(Text)).GetComponent<Text>();
        GameObject cooldownParent = Node("CooldownBar", ui.transform, typeof(Image));
        s.Cooldown = Node("Cooldown", cooldownParent.transform, typeof(Image)).GetComponent<Image>();
        GameObject pauseMenu = Node("PauseMenu", ui.transform);
        pauseMenu.SetActive(false);
        // Two AudioSources sit on one object, so GetComponents gives a two-element Music array.
        GameObject music = Node("Music", null, typeof(AudioSource), typeof(AudioSource));
        s.Music = music.GetComponents<AudioSource>();
        GameObject poster = Node("TurboPoster", views.transform);
        poster.SetActive(false);
        Transform spawn = Node("SpawnPoint", views.transform).transform;
        spawn.position = new Vector3(0f, 0f, 5f);
        GameObject seasonDucks = Node("SeasonDucks");
        // The base duck, unlike the prefabs, is its own scene root. It is switched on with the
        // other roots below and is the first entry of Ducks.
        s.BaseDuck = Duck("Duck1Base", typeof(DuckManager), null, s.BaseSet).GetComponent<DuckManager>();
        // The alien duck sits under Prefabs, so it stays inactive; GeneralManager receives it as
        // AlienDuck.
        GameObject alien = Duck("Duck46Alien", typeof(DuckManager), s.Prefabs.transform, s.BaseSet);

        s.GeneralObject = Node("GeneralManager", null, typeof(PauseManager), typeof(CollectManager), typeof(MeteoManager),
            typeof(EnvEventsManager), typeof(GeneralManager));
        s.General = s.GeneralObject.GetComponent<GeneralManager>();
        Set(s.GeneralObject.GetComponent<PauseManager>(), "pauseMenu", pauseMenu);
        Set(s.GeneralObject.GetComponent<CollectManager>(), "DuckImages", new List<GameObject>());
        s.Ufo = Node("Ufo", null, typeof(UfoManager));
        // The flamingo event is switched off on its own object, so switching GeneralObject on
        // still leaves it off.
        GameObject envEvent = Node("Flamingos", s.GeneralObject.transform, typeof(Animator), typeof(SingleEventManager));
        envEvent.SetActive(false);
        var lights = new GameObject[3];
        // Each of the three pool lights is switched off as soon as it is made.
        for (int i = 0; i < lights.Length; i++) (lights[i] = Node("PoolLight" + i, views.transform)).SetActive(false);
        // LightObjs gets an empty array rather than null.
        Set(s.GeneralObject.GetComponent<EnvEventsManager>(), "RandTimeEvent", new Vector2(200f, 400f),
            "RandEmissionTime", new Vector2(30f, 60f), "EnvEvents", new[] { envEvent }, "PoolLights", lights,
            "FallingStar", Node("FallingStar", views.transform, typeof(ParticleSystem)).GetComponent<ParticleSystem>(),
            "Ufo", s.Ufo, "LightObjs", new EmissiveObj[0], "FireworkPoint", views.transform);
        // Ducks starts out holding only the base duck, and seasonEvent is set to false.
        Set(s.General, "ducksCounterTxt", s.Counter, "hotspots", s.Hotspots, "MusicTracks", s.Music, "base1Duck", s.BaseDuck,
            "Ducks", new List<GameObject> { s.BaseDuck.gameObject }, "HighlightManager", s.HighlightObject.GetComponent<HighlightManager>(),
            "AlienDuck", alien, "SpawnPoint", spawn, "baseSet", s.BaseSet, "CameraRig", s.Rig, "duckCooldownParent",
            cooldownParent.GetComponent<Image>(), "DuckCooldown", s.Cooldown, "turboPoster", poster,
            "seasonDucksParent", seasonDucks.transform, "seasonEvent", false);
        // Everything is switched on together after the wiring. GeneralObject comes last, after the
        // duck, UI, views and music it uses.
        foreach (GameObject root in new[] { book, enviro, s.Rig, pool, views, ui, music, seasonDucks, s.BaseDuck.gameObject, s.GeneralObject })
            root.SetActive(true);
    }

    /// <summary>
    /// Builds the line printed after each command, using the invariant culture: a Time.time of
    /// 12.34 shows as t=12.3s. duck shows - when Ducks is empty or GetCurrentDuck gives a null or
    /// destroyed object, because such a Unity object tests false.
    /// </summary>
    public string Status()
    {
        GameObject duck = General.Ducks.Count > 0 ? General.GetCurrentDuck() : null;
        return string.Format(CultureInfo.InvariantCulture, "[t={0:0.0}s ducks={1} view={2} duck={3} paused={4}]", Time.time,
            General.Ducks.Count, EngineHost.Get(General, "currentHotspotIndex"), duck ? duck.name : "-",
            GeneralObject.GetComponent<PauseManager>().IsPaused);
    }

    /// <summary>
    /// Builds the scene, centres the mouse and runs one EngineHost.Step before the first status
    /// line. After that, each typed line drives input and frames until input ends.
    /// </summary>
    static void Main()
    {
        PoolScene scene = Build();
        Input.SetMousePosition(new Vector3(Screen.width / 2f, Screen.height / 2f, 0f));
        EngineHost.Step();
        Console.WriteLine(scene.Status());
        for (string line; (line = Console.ReadLine()) != null;)
        {
            string[] words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
            // Blank lines are skipped, and no status line is printed for them.
            if (words.Length == 0) continue;
            // The number after wait is parsed with the invariant culture, so 1.5 works whatever
            // the system locale is. A wait without a valid number falls through to the checks
            // below.
            if (words[0] == "wait" && words.Length > 1 && float.TryParse(words[1], NumberStyles.Float, CultureInfo.InvariantCulture, out float seconds))
                EngineHost.Run(seconds);
            else if (words[0] == "click" || words[0] == "rclick")
            {
                // click presses button 0 and rclick presses button 1, and one EngineHost.Step
                // follows.
                Input.PressMouseButton(words[0] == "click" ? 0 : 1);
                EngineHost.Step();
            }
            else if (Enum.TryParse(words[0], true, out KeyCode key))
            {
                Input.PressKey(key);
                EngineHost.Step();
            }
            else Console.WriteLine("Type a key (E, Tab, Space, M, Y, P, Escape), click, rclick or wait N.");
            // A status line follows every line that is not blank, including lines that were not
            // recognised.
            Console.WriteLine(scene.Status());
        }
    }
}
