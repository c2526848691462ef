// The game's scenes and prefabs, built as Unity would deserialize them: only what the scripts look up or have serialized.
using System;
using System.IO;
using DefaultNamespace;
using DefaultNamespace.Audio;
using DefaultNamespace.Enemies;
using DefaultNamespace.Player;
using InitializeScene;
using InitializeScene.Data;
using TMPro;
using Unity.Cinemachine;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;

public static class Scenes
{
    /// <summary>
    /// Filled once by Register and only read by the scene builders afterwards, so Register has to
    /// run before any of these scenes is built; a builder that ran first would store null in the
    /// initializers' prefab fields.
    /// </summary>
    static GameObject _mini, _seal2, _bear, _bearBoss;

    // Builds the four prefabs and registers the seven scenes.
    public static void Register()
    {
        // Prefabs are built before any scene because Level1Scene reads the mini seal prefab's
        // PlayerInput actions while it builds. The bear factory is wrapped in a lambda because it
        // takes a name, which lets BearBossPrefab reuse it.
        _mini = Engine.BuildPrefab(MiniPrefab);
        _seal2 = Engine.BuildPrefab(Seal2Prefab);
        _bear = Engine.BuildPrefab(() => BearPrefab("Bear"));
        _bearBoss = Engine.BuildPrefab(BearBossPrefab);
        // Registering only stores the builder under its name. Nothing is built until that scene is
        // loaded, and registering a name again replaces the earlier builder.
        Engine.RegisterScene("MainMenu", MainMenuScene);
        Engine.RegisterScene("LoadingScene", LoadingScene);
        Engine.RegisterScene("Game", GameScene);
        Engine.RegisterScene("Level1", Level1Scene);
        Engine.RegisterScene("Level2", Level2Scene);
        Engine.RegisterScene("LowPolyOfficeProps_LiteScene", OfficeScene);
        Engine.RegisterScene("Scene3", Scene3);
    }

    /// <summary>
    /// Resources.Load gives null when no asset has that name, and SetField stores a null without
    /// complaint. A misspelt asset name therefore only shows up when a script uses the field.
    /// </summary>
    static SceneLoadData Data(string name) => Resources.Load<SceneLoadData>(name);

    static GameObject Make(string name, Vector3 position, Transform parent, params Type[] types)
    {
        var go = new GameObject(name, types);
        // The parent is set with worldPositionStays false before the position is written, so the
        // position is local to the parent; with no parent it is a world position.
        if (parent != null) go.transform.SetParent(parent, false);
        go.transform.localPosition = position;
        return go;
    }

    static GameObject Ui(string name, Transform parent, params Type[] types)
    {
        // RectTransform goes first so the object is created with a RectTransform instead of a
        // plain Transform, as a UI element needs. The position is left at its default.
        var all = new Type[types.Length + 1];
        all[0] = typeof(RectTransform);
        types.CopyTo(all, 1);
        var go = new GameObject(name, all);
        if (parent != null) go.transform.SetParent(parent, false);
        return go;
    }

    /// <summary>
    /// Always a root object. The GraphicRaycaster lets its buttons take clicks.
    /// </summary>
    static Transform Canvas(string name) => Ui(name, null, typeof(Canvas), typeof(CanvasScaler), typeof(GraphicRaycaster)).transform;

    static RuntimeAnimatorController Controller(params string[] states) => new RuntimeAnimatorController(states, null);

    // A model child with an Animator holding the named states.
    static GameObject Model(string name, Transform parent, Vector3 position, params string[] states)
    {
        var model = Make(name, position, parent, typeof(Animator));
        // With no states nothing is assigned and the Animator has no controller. Level2, the
        // office and Scene3 use such models for the orca, the shrimp and the Examiner.
        if (states.Length > 0) model.GetComponent<Animator>().runtimeAnimatorController = Controller(states);
        return model;
    }

    // The ground: a big box whose top is y = 0.
    static void Ground()
    {
        var box = Make("Ground", Vector3.zero, null, typeof(BoxCollider)).GetComponent<BoxCollider>();
        // Worked: a height of 1 with its center at y -0.5 spans y -1 to 0, so the top face is at
        // 0. The 400 by 400 box reaches 200 m each way from the origin, past the boss spawn at z
        // -120.
        box.size = new Vector3(400f, 1f, 400f);
        box.center = new Vector3(0f, -0.5f, 0f);
    }

    static GameObject MainCamera(Vector3 position, params Type[] extra)
    {
        var types = new Type[extra.Length + 2];
        types[0] = typeof(Camera);
        types[1] = typeof(AudioListener);
        extra.CopyTo(types, 2);
        var camera = Make("Main Camera", position, null, types);
        // Camera.main finds the camera by this tag.
        camera.tag = "MainCamera";
        return camera;
    }

    /// <summary>
    /// Reads the file from the program's base directory on every call, so each prefab gets its own
    /// asset. File.ReadAllText throws if the file is missing.
    /// </summary>
    static InputActionAsset Actions()
        => InputActionAsset.FromJson(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "InputSystem_Actions.inputactions")));

    // ---- scenes ----
    // In Level1, Level2 and the office the camera starts on the seal's +z side (orbit at -180), so ahead is -z.

    static void MainMenuScene()
    {
        var canvas = Canvas("Canvas");
        Ui("Panel", canvas, typeof(Image));
        var buttons = Ui("Buttons", canvas).transform;
        Button start = null;
        // The first name is matched literally in the check below, so both strings must stay
        // identical; otherwise start stays null and AddListener throws.
        foreach (var name in new[] { "StartButtton", "LoadButton", "SettingButton", "CreatorsButton", "ExitButton" })
        {
            var go = Ui(name, buttons, typeof(Image), typeof(Button));
            var button = go.GetComponent<Button>();
            button.targetGraphic = go.GetComponent<Image>();
            Ui("Text (TMP)", go.transform, typeof(TextMeshProUGUI));
            if (name == "StartButtton") start = button;
        }

        var menu = Make("MainMenu", Vector3.zero, null, typeof(MainMenu)).GetComponent<MainMenu>();
        // SetField looks the field up by name through the base classes and throws
        // ArgumentException when it finds none. These strings must therefore match MainMenu's
        // field names exactly.
        Engine.SetField(menu, "gameScene", Data("SlideshowSceneLoadData"));
        Engine.SetField(menu, "chapters", new[]
        {
            Data("Level1SceneLoadData"), Data("Level2SceneLoadData"), Data("OfficeSceneLoadData"), Data("Scene3SceneLoadData")
        });
        Engine.SetField(menu, "menuCanvas", canvas.GetComponent<Canvas>());
        Engine.SetField(menu, "buttonsGroup", buttons);
        // The scene's persistent listener.
        start.onClick.AddListener(menu.StartGame);
    }

    static void LoadingScene()
    {
        var canvas = Canvas("LoadingScreen");
        var text = Ui("LoadingText", canvas, typeof(TextMeshProUGUI)).GetComponent<TMP_Text>();
        var slider = Ui("LoadingSlider", canvas, typeof(Slider)).GetComponent<Slider>();
        // The LoadingScreen sits on the canvas object itself, and its two fields point at that
        // canvas's children.
        var screen = canvas.gameObject.AddComponent<LoadingScreen>();
        Engine.SetField(screen, "loadingText", text);
        Engine.SetField(screen, "loadingSlider", slider);
        Make("LevelLoad", Vector3.zero, null, typeof(LevelLoad));
    }

    static void GameScene()
    {
        var camera = MainCamera(Vector3.zero, typeof(GameSlideshow));
        Engine.SetField(camera.GetComponent<GameSlideshow>(), "nextScene", Data("Level1SceneLoadData"));
    }

    static void Level1Scene()
    {
        Ground();
        MainCamera(new Vector3(0f, 2f, 5f), typeof(CinemachineBrain));
        var spawn = Make("PlayerSpawn", Vector3.zero, null).transform;

        // A sound zone on the way to the bears.
        var zone = Make("AudioTrigger", new Vector3(0f, 1f, -8f), null, typeof(BoxCollider));
        var zoneBox = zone.GetComponent<BoxCollider>();
        // Worked: a center at y 1 with size 3 spans y -0.5 to 2.5, x -6 to 6 and z -9 to -7, which
        // is 8 m ahead of the spawn.
        zoneBox.isTrigger = true;
        zoneBox.size = new Vector3(12f, 3f, 2f);
        zone.AddComponent<AudioTrigger>();

        // The bear arena 30 m ahead; the seal comes in at 18 m.
        var arena = Make("BearArena", new Vector3(0f, 0f, -30f), null, typeof(BearArenaEncounter)).GetComponent<BearArenaEncounter>();
        // The gates are arena children at local z ±13, so they sit at world z -17 (the seal's
        // side) and -43. Each is 1 m outside the 12 m radius.
        Engine.SetField(arena, "zoneRadius", 12f);
        Engine.SetField(arena, "entranceGate", Make("EntranceGate", new Vector3(0f, 0f, 13f), arena.transform, typeof(EncounterGate)).GetComponent<EncounterGate>());
        Engine.SetField(arena, "exitGate", Make("ExitGate", new Vector3(0f, 0f, -13f), arena.transform, typeof(EncounterGate)).GetComponent<EncounterGate>());

        var bearPoints = Make("BearSpawnPoints", Vector3.zero, null).transform;
        // Their parent is at the origin, so these are world positions: 3 m to either side of the
        // arena centre at z -30 and 2 m on either side of it along z, all inside its radius.
        Make("BearSpawn1", new Vector3(-3f, 0f, -28f), bearPoints);
        Make("BearSpawn2", new Vector3(3f, 0f, -28f), bearPoints);
        Make("BearSpawn3", new Vector3(0f, 0f, -32f), bearPoints);

        // The chieftain far ahead, its door behind the seal when the fight starts, and its wave points.
        var bossSpawn = Make("BossSpawn", new Vector3(0f, 0f, -120f), null).transform;
        var bossDoor = Make("BossDoor", new Vector3(0f, 0f, -82f), null);
        var wavePoints = Make("BossBearSpawnPoints", Vector3.zero, null).transform;
        // The wave points surround the boss spawn at z -120: 6 m to each side, 4 m nearer the seal
        // than the boss, and one 6 m past it.
        Make("WaveSpawn1", new Vector3(-6f, 0f, -116f), wavePoints);
        Make("WaveSpawn2", new Vector3(6f, 0f, -116f), wavePoints);
        Make("WaveSpawn3", new Vector3(0f, 0f, -126f), wavePoints);

        // The HUD with its two bars.
        var hudCanvas = Canvas("HUD");
        var hud = hudCanvas.gameObject.AddComponent<PlayerHud>();
        // Bar returns the inner Fill image, not its frame.
        Engine.SetField(hud, "_healthFill", Bar(hudCanvas, "Health"));
        Engine.SetField(hud, "_staminaFill", Bar(hudCanvas, "Stamina"));

        var rig = Make("CinemachineCamera", new Vector3(0f, 2f, 5f), null,
            typeof(CinemachineCamera), typeof(CinemachineOrbitalFollow), typeof(CinemachineHardLookAt));
        // Mouse look: Look Orbit X and Y read Player/Look, the action the mini seal's PlayerInput reads.
        var axes = rig.AddComponent<CinemachineInputAxisController>();
        // SynchronizeControllers fills Controllers with one entry per input axis on the rig. It
        // must come before the loop, or the loop has nothing to set.
        axes.SynchronizeControllers();
        // The reference points into the mini prefab's own action asset. FindAction returns null if
        // the map or action name no longer matches.
        var look = InputActionReference.Create(_mini.GetComponent<PlayerInput>().actions.FindAction("Player/Look"));
        foreach (var controller in axes.Controllers)
        {
            controller.Input.InputAction = look;
            controller.Input.Gain = 0.4f;
            controller.Input.CancelDeltaTime = true;
        }

        var level = Make("Level1Initializes", Vector3.zero, null, typeof(Level1Initializes)).GetComponent<Level1Initializes>();
        Engine.SetField(level, "miniSealPrefab", _mini);
        Engine.SetField(level, "bearPrefab", _bear);
        Engine.SetField(level, "bossPrefab", _bearBoss);
        Engine.SetField(level, "playerSpawn", spawn);
        Engine.SetField(level, "bearSpawnPoints", bearPoints);
        Engine.SetField(level, "bossSpawn", bossSpawn);
        Engine.SetField(level, "bossBearSpawnPoints", wavePoints);
        Engine.SetField(level, "bearArena", arena);
        Engine.SetField(level, "bossDoor", bossDoor);
        Engine.SetField(level, "playerHud", hud);
        Engine.SetField(level, "playerCamera", rig.GetComponent<CinemachineCamera>());
        // The levels chain Level1, Level2, office, Scene3, in the same order as the menu's
        // chapters.
        Engine.SetField(level, "nextLevel", Data("Level2SceneLoadData"));
    }

    static Image Bar(Transform canvas, string name)
    {
        var frame = Ui(name, canvas, typeof(Image));
        return Ui("Fill", frame.transform, typeof(Image)).GetComponent<Image>();
    }

    static void Level2Scene()
    {
        Ground();
        MainCamera(new Vector3(0f, 2f, 5f));
        var spawn = Make("SpawnPlayer", Vector3.zero, null).transform;
        // The orca model 25 m ahead (OrcaBoss gives it its hitbox).
        Model("Kasatk", null, new Vector3(0f, 0f, -25f));
        // A container off the direct path: its sides kill, its top is safe.
        var container = Make("Container", new Vector3(8f, 0f, -12f), null, typeof(BoxCollider));
        var box = container.GetComponent<BoxCollider>();
        box.size = new Vector3(3f, 3f, 6f);
        box.center = new Vector3(0f, 1.5f, 0f);
        container.AddComponent<KillOnTouch>();

        var level = Make("Level2Initializes", Vector3.zero, null, typeof(Level2Initializes)).GetComponent<Level2Initializes>();
        // Level2, the office and Scene3 all use the Seal2 prefab; only Level1 uses the mini seal.
        Engine.SetField(level, "playerPrefab", _seal2);
        Engine.SetField(level, "playerSpawn", spawn);
        Engine.SetField(level, "nextLevel", Data("OfficeSceneLoadData"));
    }

    static void OfficeScene()
    {
        Ground();
        MainCamera(new Vector3(0f, 2f, 5f));
        var spawn = Make("SpawnPlayer", Vector3.zero, null).transform;
        var shrimp = Model("KrevetkaKresloStol_Anim", null, new Vector3(0f, 0f, -3f));
        var office = Make("OfficeSceneInitializes", Vector3.zero, null, typeof(OfficeSceneInitializes)).GetComponent<OfficeSceneInitializes>();
        Engine.SetField(office, "playerPrefab", _seal2);
        Engine.SetField(office, "playerSpawn", spawn);
        Engine.SetField(office, "shrimpObject", shrimp);
        Engine.SetField(office, "examinerScene", Data("Scene3SceneLoadData"));
    }

    static void Scene3()
    {
        Ground();
        MainCamera(new Vector3(-3f, 2f, -10f));
        // The Examiner at his desk, 10 m ahead (+x, the camera's view) of the seal's spawn (8, 0.4, -10);
        // ExaminerBoss gives him his hitbox.
        var examiner = Model("DistributingCtylCtol_Anim", null, new Vector3(18f, 0f, -10f));
        var scene = Make("ExaminerSceneInitializes", Vector3.zero, null, typeof(ExaminerSceneInitializes)).GetComponent<ExaminerSceneInitializes>();
        Engine.SetField(scene, "playerPrefab", _seal2);
        Engine.SetField(scene, "examinerObject", examiner);
    }

    // ---- prefabs ----

    static GameObject MiniPrefab()
    {
        var mini = new GameObject("MINI");
        mini.AddComponent<MiniSealPlayer>();
        // No PlayerInput is added by name here. The one read on this line must come with
        // MiniSealPlayer through its RequireComponent, which Engine.AddComponent adds first.
        // Otherwise GetComponent gives null and this line throws.
        mini.GetComponent<PlayerInput>().actions = Actions();
        Model("MiniSeal", mini.transform, Vector3.zero, "Idle", "Walk", "Run");
        return mini;
    }

    static GameObject Seal2Prefab()
    {
        var seal = new GameObject("Seal2", typeof(CharacterController), typeof(PlayerController), typeof(PlayerInput),
            typeof(PlayerStats), typeof(PlayerHealth), typeof(PlayerCombat), typeof(PlayerAnimationController));
        var controller = seal.GetComponent<CharacterController>();
        controller.height = 2f;
        controller.radius = 0.5f;
        // Worked: height 2 with the center at y 1 spans y 0 to 2, so the capsule's bottom sits at
        // the object's pivot.
        controller.center = new Vector3(0f, 1f, 0f);
        seal.GetComponent<PlayerInput>().actions = Actions();
        // Half a metre below the top of the 2 m capsule.
        Make("CameraTarget", new Vector3(0f, 1.5f, 0f), seal.transform);
        Model("Seal", seal.transform, Vector3.zero, "Locomotion", "Run", "Belly", "Attack1", "Attack2", "Attack3");
        return seal;
    }

    static GameObject BearPrefab(string name)
    {
        // Only BearEnemy is named; Engine.AddComponent also adds whatever its RequireComponent
        // lists.
        var bear = new GameObject(name, typeof(BearEnemy));
        Model("BearModel", bear.transform, Vector3.zero, "Idle", "Roar", "Taran", "Hit", "Walk", "Death");
        return bear;
    }

    static GameObject BearBossPrefab()
    {
        var boss = BearPrefab("BearBoss");
        // Set on the prefab, so every boss instance starts at 300, while the plain bear keeps
        // BearEnemy's own default.
        Engine.SetField(boss.GetComponent<BearEnemy>(), "maxHealth", 300f);
        boss.AddComponent<BearBossEncounter>();
        return boss;
    }
}
