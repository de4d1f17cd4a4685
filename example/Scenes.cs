/*
 * Registers two scene builders with the player, and each load of a scene runs its builder again.
 * Each builder first calls MakeAssets to fill the static asset fields, then creates objects
 * through Make at world positions, adds components and fills their inspector fields. The game
 * scene wires its objects to each other: the grid gets the combo prefab and the game-over
 * controller, the spawner gets the crate templates and the moving hook, and the chaos anomaly gets
 * the lamp, the siren, six ceiling lights and the flashlight.
 */
using TMPro;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UIElements;

/// <summary>
/// Builds the game's two scenes in code, as the editor's scene files would hold them: every object,
/// component and inspector reference. The placeholder assets (mixer, clips, prefabs) are made once and
/// kept across loads; the clips and particle prefabs are blank.
/// </summary>
public static class Scenes
{
    public const string MainMenu = "MainMenu";
    /// <summary>
    /// The key the game builder is registered under; a LoadScene call must pass this exact string,
    /// because an unregistered name only logs an error and loads nothing.
    /// </summary>
    public const string Game = "суена2";

    /// <summary>
    /// Null until the first MakeAssets call, so it also serves as the flag that the shared assets
    /// exist.
    /// </summary>
    static AudioMixer mixer;
    static AudioClip landingSound, moveSound, explosionSound, gameplayMusic, gameOverMusic, stingerSound, sirenSound;
    static GameObject comboTextPrefab, singleExplosion, leftExplosion, centerExplosion, rightExplosion, extraExplosion;
    static ParticleSystem impactDustPrefab;
    static GameObject[] crateTemplates;

    /// <summary>
    /// Must run before Player.Run opens the first scene, as Program does; each name maps to a
    /// builder that is called on every load of that scene.
    /// </summary>
    public static void Register()
    {
        Player.RegisterScene(MainMenu, BuildMainMenu);
        Player.RegisterScene(Game, BuildGame);
    }

    static void MakeAssets()
    {
        // Only the first load of either scene creates assets; later loads, including a return from
        // the game to the menu, reuse the same mixer, clips and prefabs.
        if (mixer != null) return;

        mixer = new AudioMixer("MainMixer");
        // SetFloat on this mixer returns false for any parameter not exposed here, so volume names
        // used elsewhere must match these two exactly.
        mixer.Expose("MusicVol", 0f);
        mixer.Expose("SFXVol", 0f);

        // The lengths matter: SoundManager.PlaySFX destroys its temporary object after
        // clip.length, so an explosion's object lasts 1.5 s.
        landingSound = new AudioClip("attud", 0.4f);
        moveSound = new AudioClip("box_move", 0.3f);
        explosionSound = new AudioClip("explosion", 1.5f);
        gameplayMusic = new AudioClip("gameplay_music", 120f);
        gameOverMusic = new AudioClip("game_over_music", 30f);
        stingerSound = new AudioClip("game_over_stinger", 1f);
        sirenSound = new AudioClip("siren", 3f);

        comboTextPrefab = Player.Prefab("ComboTextPopup");
        comboTextPrefab.AddComponent<TextMeshPro>();
        comboTextPrefab.AddComponent<ComboText>();

        impactDustPrefab = ParticlePrefab("ImpactDust", 20, 1f).GetComponent<ParticleSystem>();
        singleExplosion = ParticlePrefab("SingleExplosion", 30, 1f);
        leftExplosion = ParticlePrefab("LeftExplosion", 30, 1f);
        centerExplosion = ParticlePrefab("CenterExplosion", 30, 1f);
        rightExplosion = ParticlePrefab("RightExplosion", 30, 1f);
        extraExplosion = ParticlePrefab("ExtraExplosion", 30, 1f);

        // Must stay after the lines above, because CrateTemplate copies landingSound,
        // impactDustPrefab and moveSound into each crate, and moving it earlier would wire nulls.
        crateTemplates = new[] { CrateTemplate("WoodCrate"), CrateTemplate("MetalCrate"), CrateTemplate("CargoCrate") };
    }

    /// <summary>
    /// maxParticles is how many particles each Play fills in, and lifetime goes into startLifetime
    /// as a constant; the duration is fixed at 1 s.
    /// </summary>
    static GameObject ParticlePrefab(string name, int maxParticles, float lifetime)
    {
        GameObject prefab = Player.Prefab(name);
        ParticleSystem ps = prefab.AddComponent<ParticleSystem>();
        ps.main.duration = 1f;
        ps.main.maxParticles = maxParticles;
        ps.main.startLifetime = new ParticleSystem.MinMaxCurve(lifetime);
        return prefab;
    }

    // A crate of one cell: a solid box, a trigger that finds the player, and a kinematic body.
    static GameObject CrateTemplate(string name)
    {
        GameObject crate = Player.Prefab(name);
        crate.AddComponent<BoxCollider>().size = new Vector3(0.7f, 0.7f, 0.7f);
        BoxCollider trigger = crate.AddComponent<BoxCollider>();
        trigger.size = new Vector3(0.6f, 0.6f, 0.6f);
        trigger.isTrigger = true;
        Rigidbody body = crate.AddComponent<Rigidbody>();
        body.isKinematic = true;
        body.useGravity = false;
        crate.AddComponent<AudioSource>();
        crate.AddComponent<FallingBox>().landingSound = landingSound;
        BoxImpact impact = crate.AddComponent<BoxImpact>();
        impact.impactDustPrefab = impactDustPrefab;
        impact.moveSound = moveSound;
        return crate;
    }

    static GameObject Make(string name, float x, float y, float z)
    {
        GameObject go = new GameObject(name);
        go.transform.position = new Vector3(x, y, z);
        return go;
    }

    static UIDocument Document(GameObject go, string view)
    {
        UIDocument doc = go.AddComponent<UIDocument>();
        doc.visualTreeAsset = new VisualTreeAsset("UI/" + view);
        return doc;
    }

    static void BuildMainMenu()
    {
        MakeAssets();

        Make("LocalizationManager", 0, 0, 0).AddComponent<LocalizationManager>();

        GameObject menu = Make("MainMenu", 0, 0, 0);
        Document(menu, "MainMenu.uxml");
        menu.AddComponent<MainMenuController>().mainMixer = mixer;

        GameObject fader = Make("SceneFader", 0, 0, 0);
        // The document comes before the fader because SceneFader.Awake looks up the fade-overlay
        // through the UIDocument on this object; without it the fade skips the overlay.
        Document(fader, "SceneFader.uxml");
        fader.AddComponent<SceneFader>();
    }

    static void BuildGame()
    {
        MakeAssets();

        Make("LocalizationManager", 0, 0, 0).AddComponent<LocalizationManager>();
        // The shaker takes the camera's local position in Awake as its rest point, here (0, 5,
        // -10), and returns there after each shake.
        Make("Main Camera", 0, 5, -10).AddComponent<CameraShaker>();

        GridManager grid = Make("GridManager", 0, 0, 0).AddComponent<GridManager>();
        grid.comboTextPrefab = comboTextPrefab;

        GameObject winch = Make("Winch", -3.85f, 11.5f, 0);
        winch.AddComponent<WinchMovement>();
        // The hook hangs 0.5 below the winch and, as its child, follows the winch's travel between
        // the first and last column centres.
        GameObject spawnPoint = Make("SpawnPoint", -3.85f, 11f, 0);
        spawnPoint.transform.SetParent(winch.transform);

        CranesSpawner spawner = Make("CranesSpawner", 0, 12, 0).AddComponent<CranesSpawner>();
        spawner.boxTemplates = crateTemplates;
        spawner.craneHook = spawnPoint.transform;

        BoxCollider floor = Make("Floor", 0, -0.5f, 0).AddComponent<BoxCollider>();
        // Centred at y -0.5 with height 1, so its top face is at y 0, where the player stands;
        // 10.4 wide, from x -5.2 to 5.2.
        floor.size = new Vector3(10.4f, 1f, 2f);

        // Stands on the floor just left of column 0, within reach of the crates there.
        GameObject player = Make("Player", -4.6f, 0, 0);
        player.tag = "Player";
        player.AddComponent<BoxMover>();
        player.AddComponent<CharacterSpawnEffect>();
        BoxCollider body = player.AddComponent<BoxCollider>();
        // Centre 0.5 up and height 1, so the box spans y 0 to 1 above the player's feet.
        body.center = new Vector3(0, 0.5f, 0);
        body.size = new Vector3(0.5f, 1f, 0.5f);
        Rigidbody playerBody = player.AddComponent<Rigidbody>();
        playerBody.isKinematic = true;
        playerBody.useGravity = false;
        // Placed at world x -4.4, 0.2 right of the player and 1 up, before it is parented to the
        // player.
        GameObject flashlight = Make("Flashlight", -4.4f, 1f, 0);
        flashlight.AddComponent<Light>().intensity = 2f;
        flashlight.transform.SetParent(player.transform);

        ExplosionTrigger explosions = Make("ExplosionTrigger", 0, 0, 0).AddComponent<ExplosionTrigger>();
        explosions.singleExplosionPrefab = singleExplosion;
        explosions.leftExplosionPrefab = leftExplosion;
        explosions.centerExplosionPrefab = centerExplosion;
        explosions.rightExplosionPrefab = rightExplosion;
        // Only the first extra prefab slot is filled.
        explosions.extraPrefab1 = extraExplosion;

        Make("SoundManager", 0, 0, 0).AddComponent<SoundManager>().explosionSound = explosionSound;

        GameObject music = Make("GameMusicPlayer", 0, 0, 0);
        // The AudioSource must come first: GameMusicPlayer.Awake fetches it once, and if none is
        // found PlayMusic returns without playing.
        music.AddComponent<AudioSource>();
        GameMusicPlayer musicPlayer = music.AddComponent<GameMusicPlayer>();
        musicPlayer.gameplayMusic = gameplayMusic;
        musicPlayer.gameOverMusic = gameOverMusic;

        GameObject score = Make("ScoreManager", 0, 0, 0);
        // ScoreManager.Awake finds the score-label in this document, so the document has to be
        // added before it.
        Document(score, "HUD.uxml");
        score.AddComponent<ScoreManager>();

        GameObject gameOver = Make("UIGameOver_Effects", 0, 0, 0);
        Document(gameOver, "GameOverScreen.uxml");
        gameOver.AddComponent<AudioSource>();
        GameOverMenuController gameOverMenu = gameOver.AddComponent<GameOverMenuController>();
        gameOverMenu.gameOverStingerSFX = stingerSound;
        gameOverMenu.mainMixer = mixer;
        grid.newGameOverUI = gameOverMenu;

        GameObject[] lights = new GameObject[6];
        for (int i = 0; i < lights.Length; i++)
        {
            // Six lights 1.6 apart at y 12, z -2: x is -4, -2.4, -0.8, 0.8, 2.4 and 4, named
            // Light1 to Light6.
            lights[i] = Make("Light" + (i + 1), -4f + i * 1.6f, 12f, -2f);
            lights[i].AddComponent<Light>().intensity = 1.2f;
        }

        GameObject lamp = Make("RedAlarmLamp", 0, 11.5f, -1f);
        lamp.AddComponent<Light>().intensity = 3f;
        FlashingLight flashing = lamp.AddComponent<FlashingLight>();
        flashing.useBlinking = true;

        GameObject siren = Make("Siren", 0, 11.5f, -1f);
        AudioSource sirenAudio = siren.AddComponent<AudioSource>();
        // The clip is set to loop, but nothing here calls Play; the siren is handed to the chaos
        // anomaly below.
        sirenAudio.clip = sirenSound;
        sirenAudio.loop = true;

        ChaosAnomaly chaos = Make("ChaosAnomaly", 0, 0, 0).AddComponent<ChaosAnomaly>();
        chaos.redAlarmLampObject = lamp;
        chaos.flashingLightScript = flashing;
        chaos.sirenAudio = sirenAudio;
        chaos.blackoutLight1 = lights[0];
        chaos.blackoutLight2 = lights[1];
        chaos.blackoutLight3 = lights[2];
        chaos.blackoutLight4 = lights[3];
        chaos.blackoutLight5 = lights[4];
        chaos.blackoutLight6 = lights[5];
        chaos.playerFlashlight = flashlight;

        ParticleSystem dust = Make("DustStorm", 0, 1f, 0).AddComponent<ParticleSystem>();
        dust.main.maxParticles = 200;

        Make("RestartButton", 0, 0, 0).AddComponent<CanvasButtonEffects>();

        GameObject fader = Make("SceneFader", 0, 0, 0);
        Document(fader, "SceneFader.uxml");
        fader.AddComponent<SceneFader>();
    }
}
