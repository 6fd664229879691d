// The scenes, built in code with the game's components and the settings a scene file would hold.
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// Build indexes follow the order of the first three AddScene calls: MainMenu 0, Level1 1, Level2
/// 2. The three Level1 colour scenes stay out of the build list and are only built along with
/// Level1, so SimpleGameManager.NextLevel steps from Level1 to Level2. From Level2 the next index
/// is 3; with these three build scenes that is not below the count, so the stats are saved and the
/// menu returns.
/// </summary>
public static class Scenes
{
    /// <summary>Registers the scenes in build order, the leaderboard manager pointed at the service, and loads scene 0.</summary>
    public static void Start(string leaderboardUrl)
    {
        // The lambda captures the service URL, so every reload of the menu gets the same one.
        Host.AddScene("MainMenu", () => MainMenu(leaderboardUrl), true);
        Host.AddScene("Level1", Level1, true, "Level1_Red", "Level1_Green", "Level1_Blue");
        Host.AddScene("Level2", Level2, true);
        Host.AddScene("Level1_Red", () =>
        {
            Box("RedWall", new Vector3(-8, 1, 0), new Vector3(1, 2, 4), material: "Red");
            // The trigger box shares RedWall's centre but is 0.1 smaller on each axis, so it lies
            // just inside the wall.
            Box("RedOverlapFix", new Vector3(-8, 1, 0), new Vector3(0.9f, 1.9f, 3.9f), trigger: true).AddComponent<RGB_OverlapFix>();
        }, false);
        // GreenWall is the only one of the three walls that takes the ground's tag, Main_level.
        Host.AddScene("Level1_Green", () => Box("GreenWall", new Vector3(-4, 1, -8), new Vector3(4, 2, 1), "Main_level", material: "Green"), false);
        Host.AddScene("Level1_Blue", () => Box("BlueWall", new Vector3(4, 1, -8), new Vector3(4, 2, 1), material: "Blue"), false);
        // Host.Start clears any running state and then builds scene 0, MainMenu.
        Host.Start();
    }

    static void MainMenu(string leaderboardUrl)
    {
        // These two managers are made anew each time the menu loads. Their Awake keeps the first
        // instance across loads and destroys any later one, so the serverUrl set here only counts
        // the first time.
        new GameObject("GameManager").AddComponent<SimpleGameManager>();
        Set(new GameObject("LeaderboardManager").AddComponent<LeaderboardManager>(), ("serverUrl", leaderboardUrl));
        GameObject canvas = Ui("Canvas", null, 0, 0);
        GameObject popup = Ui("CompletionPopup", canvas, 0, 0, false);
        GameObject field = Ui("NameInputField", canvas, 0, -300, false);
        GameObject scrollView = Ui("ScrollViewLeaderboard", canvas, 600, 0, false);
        // The entry template is built as a root with its two text children. KeepAside then takes
        // it out of the live objects, so it is never shown or updated and serves as the
        // leaderboardEntryPrefab.
        GameObject entry = Ui("LeaderboardEntry", null, 0, 0);
        Ui("LeaderboardName", entry, -100, 0).AddComponent<TextMeshProUGUI>();
        Ui("LeaderboardTime", entry, 100, 0).AddComponent<TextMeshProUGUI>();
        Host.KeepAside(entry);
        // The field names must match MainMenuManager's own. Set writes them before any Awake,
        // because Awake is held back while a scene is being built.
        MainMenuManager menu = Set(new GameObject("MainMenuManager").AddComponent<MainMenuManager>(),
            ("completionPopup", popup),
            ("statsText", Ui("StatsText", popup, 0, 100).AddComponent<TextMeshProUGUI>()),
            ("nameInputField", field.AddComponent<TMP_InputField>()),
            ("creditsImage", Ui("CreditsImage", canvas, 600, 0, false)),
            ("scrollviewLeaderboard", scrollView),
            ("leaderboardContent", Ui("Content", scrollView, 0, 0).transform),
            ("leaderboardEntryPrefab", entry));
        // A script presses these by name, as in "button PLAY". The ones under the popup can't be
        // pressed until the popup is active, because PressButton skips inactive objects.
        Button("PLAY", canvas, 0, 200, menu.StartGame);
        Button("COMPLETE", popup, -150, -100, menu.ShowInputField);
        Button("X", popup, 300, 300, menu.ClosePopup);
        Button("CREDITS", canvas, -150, -450, menu.ShowCredits);
        Button("LEADERBOARD", canvas, 150, -450, menu.ShowLeaderboard);
    }

    static void Level1()
    {
        // The 24 by 24 ground is centred on the origin; with a height of 1 its top lies at y 0.5.
        GameObject player = LevelBase(new Vector3(0, 0, 0), new Vector3(24, 1, 24));
        Box("Deadly", new Vector3(0, 1, -5), Vector3.one, "Deadly", material: "Spikes");
        Box("Lettera_A", new Vector3(0, 1, 4), new Vector3(0.5f, 0.5f, 0.5f), "Lettera", true, "Letter");
        Box("Lettera_B", new Vector3(0, 1, 6), new Vector3(0.5f, 0.5f, 0.5f), "Lettera", true, "Letter");
        // The platform starts at its own position, x 3.5, and runs to x 8 at height 0.75, a leg of
        // 4.5 units. It moves at Speed 1.5 and waits 1 at each end.
        GameObject platform = Box("MovingPlatform", new Vector3(3.5f, 0.75f, 0), new Vector3(3, 0.5f, 3), "MovingPlatform", material: "Platform");
        Set(platform.AddComponent<MovingPlatform>(),
            ("StartPos", Make("PlatformStart", new Vector3(3.5f, 0.75f, 0)).transform),
            ("FinishPos", Make("PlatformFinish", new Vector3(8, 0.75f, 0)).transform), ("Speed", 1.5f), ("WaitTime", 1f));
        platform.AddComponent<CheckPlatformDistance>();

        // The drop is a prefab: it is built, kept aside and handed to ContaGocce. Its two child
        // points sit 5 units apart, at (-8, 6, 8) and (-8, 1, 8).
        GameObject drop = Make("Drop", Vector3.zero, new Vector3(0.3f, 0.3f, 0.3f));
        drop.AddComponent<Renderer>().material = new Material("Water");
        drop.AddComponent<SimpleDrop>();
        Host.KeepAside(drop);
        GameObject dripper = Make("ContaGocce", new Vector3(-8, 6, 8));
        Set(dripper.AddComponent<ContaGocce>(), ("DropPrefab", drop),
            ("SpawnPoint", Make("DropStart", new Vector3(-8, 6, 8), parent: dripper).transform),
            ("TargetPoint", Make("DropEnd", new Vector3(-8, 1, 8), parent: dripper).transform));

        // Mask and outline start at (960, 540), the middle of the 1920 by 1080 screen.
        GameObject canvas = Ui("Canvas", null, 0, 0);
        GameObject mask = Ui("Mask", canvas, 960, 540);
        GameObject outline = Ui("MaskOutline", canvas, 960, 540);
        Set(mask.AddComponent<MaskFollowCursor>(), ("MaskImage", mask), ("MaskOutline", outline));
        GameObject sliders = Ui("CursorSliders", canvas, 0, 0);
        // The X handle's track runs from 400 to 1520 along y 60, and the Y handle's from 200 to
        // 880 along x 60.
        Set(sliders.AddComponent<CursorSliderUI>(),
            ("handleX", Ui("HandleX", sliders, 0, 60).transform), ("minX", Ui("MinX", sliders, 400, 60).transform), ("maxX", Ui("MaxX", sliders, 1520, 60).transform),
            ("handleY", Ui("HandleY", sliders, 60, 0).transform), ("minY", Ui("MinY", sliders, 60, 200).transform), ("maxY", Ui("MaxY", sliders, 60, 880).transform));
        DeathAnimationManager death = new GameObject("DeathAnimationManager").AddComponent<DeathAnimationManager>();
        death.MaskObject = mask;
        death.HandCursor = (RectTransform)Ui("HandCursor", canvas, 0, 0).transform;

        // Each headline ties a mask image at y 1000 to a colour material and to the scene
        // Level1_<colour>. These names must match the scenes registered in Start.
        LevelStreaming_cs masks = new GameObject("Masks").AddComponent<LevelStreaming_cs>();
        Set(masks, ("headlines", new[] { Headline(canvas, "Red", 760), Headline(canvas, "Green", 960), Headline(canvas, "Blue", 1160) }));
        Button("Button_LoadScene", canvas, 1800, 1000, masks.LoadCurrentHeadlineScene);
        GameObject pickup = Box("RGB", new Vector3(-4, 1, 0), new Vector3(0.8f, 0.8f, 0.8f), trigger: true);
        GameObject mesh = Make("RGB_Mesh", new Vector3(-4, 1, 0), parent: pickup);
        mesh.AddComponent<Renderer>().material = new Material("Rainbow");
        // The ability refers to the Masks object, its own rainbow child mesh and the player
        // returned by LevelBase.
        Set(pickup.AddComponent<RGB_Ability>(), ("abilityObject", masks.gameObject), ("rgbMesh", mesh), ("triggeringObject", player),
            ("abilitySound", new AudioClip { name = "rgb" }), ("audioSource", pickup.AddComponent<AudioSource>()));
        // The goal is a trigger tagged LevelComplete in the far corner, at (8, 1, 8).
        Box("Goal", new Vector3(8, 1, 8), Vector3.one, "LevelComplete", true, "Goal");
    }

    static void Level2()
    {
        // Level2 has a 12 by 12 ground and a goal 4 units beyond the spawn point along z.
        LevelBase(new Vector3(0, 0, 0), new Vector3(12, 1, 12));
        new GameObject("DeathAnimationManager").AddComponent<DeathAnimationManager>();
        Box("Goal", new Vector3(0, 1, 4), Vector3.one, "LevelComplete", true, "Goal");
    }

    /// <summary>Camera, ground, spawn point and player; returns the player.</summary>
    static GameObject LevelBase(Vector3 groundCenter, Vector3 groundSize)
    {
        Make("Main Camera", new Vector3(0, 5, -15), tag: "MainCamera").AddComponent<Camera>();
        Box("Ground", groundCenter, groundSize, "Main_level", material: "Grey");
        Make("SpawnPoint", new Vector3(0, 1, 0), tag: "Respawn");
        GameObject player = Make("Player", new Vector3(0, 1, 0), tag: "Player");
        CharacterController controller = player.AddComponent<CharacterController>();
        controller.height = 1f;
        player.AddComponent<Animator>();
        player.AddComponent<AudioSource>();
        player.AddComponent<Renderer>().material = new Material("Player");
        Set(player.AddComponent<SimpleCubeMovement>(),
            ("jumpAnim", new AnimationClip { name = "Jump", length = 0.5f }), ("jumpSound", new AudioClip { name = "jump" }));
        player.AddComponent<ColliderInteractionManager>();
        return player;
    }

    static LevelStreaming_cs.HeadlineEntry Headline(GameObject canvas, string colour, float x) =>
        Set(new LevelStreaming_cs.HeadlineEntry(),
            ("gameObject", Ui("Mask" + colour, canvas, x, 1000)), ("material", new Material(colour)), ("sceneName", "Level1_" + colour));

    /// <summary>
    /// SetParent keeps the world position, and the position set next is a world one, so a child's
    /// position is given in world space. Scale stays local, so the RGB_Mesh child of the 0.8 pickup
    /// shows at 0.8.
    /// </summary>
    static GameObject Make(string name, Vector3 position, Vector3? scale = null, string tag = "Untagged", GameObject parent = null)
    {
        GameObject g = new GameObject(name) { tag = tag };
        g.transform.SetParent(parent?.transform);
        g.transform.position = position;
        g.transform.localScale = scale ?? Vector3.one;
        return g;
    }

    /// <summary>An object with a box collider and, given a material, a renderer.</summary>
    static GameObject Box(string name, Vector3 position, Vector3 scale, string tag = "Untagged", bool trigger = false, string material = null)
    {
        GameObject g = Make(name, position, scale, tag);
        g.AddComponent<Collider>().isTrigger = trigger;
        if (material != null) g.AddComponent<Renderer>().material = new Material(material);
        return g;
    }

    /// <summary>
    /// Unlike Make, this sets the parent without keeping the world position, so x and y are offsets
    /// from the parent: StatsText at (0, 100) sits 100 above the popup.
    /// </summary>
    static GameObject Ui(string name, GameObject parent, float x, float y, bool active = true)
    {
        GameObject g = new GameObject(name, typeof(RectTransform));
        g.transform.SetParent(parent?.transform, false);
        ((RectTransform)g.transform).anchoredPosition = new Vector2(x, y);
        g.SetActive(active);
        return g;
    }

    static void Button(string name, GameObject parent, float x, float y, UnityAction onClick) =>
        Ui(name, parent, x, y).AddComponent<Button>().onClick.AddListener(onClick);

    /// <summary>Sets serialized fields, as a scene file does.</summary>
    static T Set<T>(T target, params (string field, object value)[] fields)
    {
        foreach ((string field, object value) in fields)
            typeof(T).GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(target, value);
        return target;
    }
}
