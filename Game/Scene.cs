// The start: builds in code the objects that the game's scene held, as a scene load does (each root
// inactive while its fields are set, then activated), and generates the arena once, as the editor
// did. The values are plain playable ones; art is left out.
using System.Collections.Generic;
using System.Reflection;
using EZCameraShake;
using UnityEngine;
using UnityEngine.UI;

public class Scene
{
    public readonly UIManager ui;
    public readonly PlayerController playerController;
    public readonly CameraController cameraController;
    public readonly GameObject player, enemyManager, arena;
    public readonly Transform mainCamera;
    public readonly Material ground;
    public readonly List<(string name, AudioSource source)> sounds = new List<(string, AudioSource)>();
    /// <summary>
    /// parts maps a field name to the widget registered under it. Part throws for an unknown name,
    /// and also when the cast to T fails.
    /// </summary>
    readonly Dictionary<string, Component> parts = new Dictionary<string, Component>();

    // A screen or widget by the name of the script field that holds it.
    public T Part<T>(string name) where T : Component => (T)parts[name];

    public Scene()
    {
        // GameController carries the UIManager, the Utility helpers and the Ads script. Every
        // screen is a child of it.
        GameObject gameController = Root("GameController", "GameController");
        ui = gameController.AddComponent<UIManager>();
        gameController.AddComponent<Utility>();
        gameController.AddComponent<Ads>();
        // Set takes name and value pairs. The numbers are clip lengths in seconds: music is 120 s
        // and loops, the click is 0.2 s, and the achievement is 1.5 s.
        Set(ui, "as_background", Sound("music", Make("music", gameController.transform), 120, true),
            "as_buttonClick", Sound("click", Make("click", gameController.transform), 0.2f),
            "as_achievement", Sound("achievement", Make("achievement", gameController.transform), 1.5f));

        // Each screen is a CanvasGroup child, stored both into the UIManager field of the same
        // name and into parts, so Program can read it back by that name.
        Screen("cg_menu", gameController);
        Transform options = Screen("cg_optionsMenu", gameController);
        Widget<Slider>(ui, "slider_musicVolume", options);
        Widget<Slider>(ui, "slider_soundVolume", options);
        Transform ships = Screen("cg_spaceshipsMenu", gameController);
        // The three lock objects go into one array field in spaceship order.
        Set(ui, "go_spaceshipLocks", new[] { Make("lock 1", ships), Make("lock 2", ships), Make("lock 3", ships) });
        Screen("cg_warning", gameController);
        Screen("cg_quit", gameController);
        Transform gameover = Screen("cg_gameover", gameController);
        Widget<Image>(ui, "img_progressBar", gameover);
        Widget<Text>(ui, "txt_scoreInGameoverScreen", gameover);
        Widget<Text>(ui, "txt_recordInGameoverScreen", gameover);
        Transform pause = Screen("cg_pauseScreen", gameController);
        Widget<Text>(ui, "txt_scoreInPauseScreen", pause);
        Widget<Text>(ui, "txt_recordInPauseScreen", pause);
        Transform hud = Screen("cg_player", gameController);
        // go_gameResumesIn is a GameObject and not a component, so it is set directly and is not
        // registered in parts. Its Text sits on a child.
        GameObject resumesIn = Make("go_gameResumesIn", hud);
        Set(ui, "go_gameResumesIn", resumesIn);
        Widget<Text>(ui, "txt_gameResumeIn", resumesIn.transform);
        Screen("cg_youLost", gameController);
        // The unlocked banner starts at y 60, above the 25 line that Look treats as shown.
        Widget<RectTransform>(ui, "rt_spaceshipUnlocked", gameController.transform).anchoredPosition = new Vector2(0, 60);
        // The milestone banner gets its own CanvasGroup so its alpha can fade; Look reads that
        // alpha.
        Widget<RectTransform>(ui, "rt_milestone", gameController.transform).gameObject.AddComponent<CanvasGroup>();
        Widget<RectTransform>(ui, "rt_recordBroken", gameController.transform).anchoredPosition = new Vector2(0, 50);
        Transform reward = Screen("cg_rewardScreen", gameController);
        Widget<Animation>(ui, "anim_adLoading", reward);
        Transform lives = Screen("cg_livesRemaining", gameController);
        Widget<Text>(ui, "txt_numberOfLives", lives);
        Widget<Text>(ui, "txt_gameStartsIn", lives);
        Widget<Image>(ui, "img_gameStartsInFill", lives);

        GameObject prefabs = Make("Prefabs", null);
        // Prefabs stays inactive because it is not in the activation list at the end. The
        // explosion, bullet and enemy templates under it therefore never run or collide
        // themselves.
        prefabs.SetActive(false);
        GameObject explosion = Make("explosion", prefabs.transform);
        explosion.AddComponent<Explosion>();
        // The enemy bullet is built with damage 0.
        GameObject enemyBullet = Bullet("enemy bullet", 0, prefabs.transform);

        player = Root("Player", "Player");
        playerController = player.AddComponent<PlayerController>();
        player.AddComponent<PlayerPreferences>();
        // The player's collider is a box 2 wide, 1 high and 2 deep, centred on the ship.
        player.AddComponent<Collider>().size = new Vector3(2, 1, 2);
        Set(ui, "as_player", Sound("fire", player, 0.3f));
        // One child per spaceship, named "ship 1" to "ship 3".
        for (int i = 1; i <= 3; i++) Make("ship " + i, player.transform);
        // Player bullets start 1.5 units ahead of the ship along z.
        Make("bullet spawn point", player.transform).transform.localPosition = new Vector3(0, 0, 1.5f);
        // The ship's x range is -8 to 8. The three bullet templates deal 100, 150 and 200. The
        // health images and labels are made with a null script, so they are only registered in
        // parts, and the arrays are then set in one call.
        Set(playerController, "minBound", -8f, "maxBound", 8f, "go_explosion", explosion,
            "go_bullets", new[] { Bullet("bullet 1", 100, prefabs.transform), Bullet("bullet 2", 150, prefabs.transform), Bullet("bullet 3", 200, prefabs.transform) },
            "img_health", new[] { Widget<Image>(null, "health 1", hud), Widget<Image>(null, "health 2", hud), Widget<Image>(null, "health 3", hud) },
            "txt_score", Widget<Text>(null, "txt_score", hud), "anim_tapToFire", Widget<Animation>(null, "tap to fire", hud));

        enemyManager = Root("EnemyManager", "EnemyManager");
        // Three explosion sources sit on EnemyManager, and all three are listed in sounds under
        // the name "explosion".
        for (int i = 0; i < 3; i++) Sound("explosion", enemyManager, 1.5f);
        Set(enemyManager.AddComponent<EnemyManager>(), "spawnRate", 0.5f, "spawnRateIncrementValue", 0.1f,
            "go_enemy", new[] { Enemy(1, enemyBullet, explosion, prefabs.transform), Enemy(2, enemyBullet, explosion, prefabs.transform), Enemy(3, enemyBullet, explosion, prefabs.transform) });

        // The arena template is a cube at (-8, -1, 0) and a row that carries the Arena script.
        // Both are handed to the generator, which builds from them.
        arena = Root("Arena");
        var generator = arena.AddComponent<ArenaGenerator>();
        GameObject cube = Make("Cube", arena.transform);
        cube.transform.localPosition = new Vector3(-8, -1, 0);
        GameObject row = Make("Row", arena.transform);
        Set(row.AddComponent<Arena>(), "minScale", 1, "maxScale", 4, "movementSpeeds", new[] { 10f, 12f, 14f }, "scr_arenaGenerator", generator);
        Color[] grounds = { new Color(0.2f, 0.6f, 1f), new Color(1f, 0.4f, 0.2f), new Color(0.4f, 1f, 0.4f) };
        ground = new Material { name = "ground", color = grounds[0] };
        RenderSettings.skybox = new Material { name = "menu sky" };
        // The field names are given exactly as the generator spells them, since Set looks them up
        // by name.
        Set(generator, "go_cubePrefab", cube, "go_rowPrefab", row, "planeSizeX", 2, "planeSizeZ", 4, "numberOfRows", 15, "numebrOfColumns", 9,
            "mat_ground", ground, "col_grounds", grounds,
            "mat_skyboxes", new[] { new Material { name = "blue sky" }, new Material { name = "red sky" }, new Material { name = "green sky" } });
        // The arena is generated once here, while its root is still inactive, so the rows exist
        // before any script starts.
        generator.GenerateArena();

        GameObject rig = Root("Camera Rig");
        // The camera rig sits 6 units up and 12 units behind the origin, and follows the player
        // through tr_target.
        rig.transform.localPosition = new Vector3(0, 6, -12);
        cameraController = rig.AddComponent<CameraController>();
        Set(cameraController, "tr_target", player.transform);
        cameraController.magni = 3;
        cameraController.rough = 4;
        cameraController.fadeIn = 0.1f;
        cameraController.fadeOut = 1;
        GameObject mainCameraObject = Make("Main Camera", rig.transform);
        mainCameraObject.AddComponent<CameraShaker>();
        mainCamera = mainCameraObject.transform;

        GameObject boundary = Root("Boundary");
        // The boundary box is centred at z 25 and measures 30 × 20 × 90. It spans x -15 to 15 and
        // z -20 to 70, which covers the enemies' start at z 60.
        boundary.transform.localPosition = new Vector3(0, 0, 25);
        boundary.AddComponent<Boundary>();
        boundary.AddComponent<Collider>().size = new Vector3(30, 20, 90);

        // All roots are activated together after every field is set. Prefabs is left out on
        // purpose so it stays inactive.
        foreach (GameObject root in new[] { gameController, player, enemyManager, arena, rig, boundary }) root.SetActive(true);
    }

    static GameObject Make(string name, Transform parent, string tag = "Untagged")
    {
        var o = new GameObject(name) { tag = tag };
        // A null parent leaves the object at the root.
        o.transform.SetParent(parent);
        return o;
    }

    static GameObject Root(string name, string tag = "Untagged")
    {
        GameObject o = Make(name, null, tag);
        // A root starts inactive so its scripts stay idle until the final activation.
        o.SetActive(false);
        return o;
    }

    // Sets a script's fields by name, as the inspector did: name, value, name, value...
    static void Set(object script, params object[] fields)
    {
        // The arguments are read in pairs, name then value. Private fields are found as well,
        // because NonPublic is included.
        for (int i = 0; i < fields.Length; i += 2)
            script.GetType().GetField((string)fields[i], BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(script, fields[i + 1]);
    }

    // A widget on its own object, set into the script's field of the same name.
    T Widget<T>(object script, string name, Transform parent) where T : Component, new()
    {
        T widget = Make(name, parent).AddComponent<T>();
        // A null script only registers the widget in parts and does not set it into any field.
        if (script != null) Set(script, name, widget);
        parts[name] = widget;
        return widget;
    }

    Transform Screen(string name, GameObject gameController) => Widget<CanvasGroup>(ui, name, gameController.transform).transform;

    AudioSource Sound(string name, GameObject o, float clipLength, bool loop = false)
    {
        AudioSource source = o.AddComponent<AudioSource>();
        // There is no clip, so clipLength stands in for its length. The source stops after that
        // many seconds unless it loops.
        source.clipLength = clipLength;
        source.loop = loop;
        sounds.Add((name, source));
        return source;
    }

    static GameObject Bullet(string name, float damage, Transform prefabs)
    {
        GameObject o = Make(name, prefabs);
        // Every bullet gets a 0.4 × 0.4 × 1 box collider.
        o.AddComponent<Bullet>().damage = damage;
        o.AddComponent<Collider>().size = new Vector3(0.4f, 0.4f, 1);
        return o;
    }

    // Rising health and strength; the later ones fire.
    static GameObject Enemy(int level, GameObject bullet, GameObject explosion, Transform prefabs)
    {
        // The "Enemy" tag is what Look uses to list enemies.
        GameObject o = Make("enemy " + level, prefabs, "Enemy");
        var enemy = o.AddComponent<EnemyController>();
        o.AddComponent<AudioSource>();
        o.AddComponent<Collider>().size = new Vector3(2, 2, 2);
        Make("model", o.transform);
        Make("bullet spawn point", o.transform).transform.localPosition = new Vector3(0, 0, -1.5f);
        // Level 1 never fires. fireRate is 0.5·(level−1), giving 0, 0.5 and 1 for levels 1 to 3,
        // and maxHealth is 100, 200 and 300.
        enemy.isCapableOfFiring = level > 1;
        Set(enemy, "vec_startPosition", new Vector3(0, 0, 60), "minBound", -8f, "maxBound", 8f, "go_bullet", bullet, "fireRate", 0.5f * (level - 1),
            "maxHealth", 100f * level, "strength", new[] { 1f, 2f, 2.5f }[level - 1], "go_explosion", explosion);
        return o;
    }
}
