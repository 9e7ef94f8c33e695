// Scenes 1 to 3, the levels, made in code: the camera that follows the robot with the HUD before
// it, the world of track pieces, the managers, and the "Player" with its parts. Level 2 runs with
// DisableAnimations (AquaGear), level 3 also with IsJetpackEnabled (JetPack).
using UnityEngine;

class LevelScene
{
    public const int TouchLayer = 14;

    readonly Session session;
    readonly Assets assets;

    LevelScene(Session session, Assets assets)
    {
        this.session = session;
        this.assets = assets;
    }

    public static void Build(Session session, Assets assets, int level)
    {
        new LevelScene(session, assets).Build(level);
    }

    void Build(int level)
    {
        // Placed 8 units behind the origin and tagged MainCamera so that Camera.main finds it for
        // the input rays.
        var camera = Make.Node("Camera", null, 0, 1, -8);
        camera.tag = "MainCamera";
        camera.AddComponent<Camera>();
        var follow = camera.AddComponent<SmoothFollow>();
        Hud(camera);

        var world = new GameObject("WorldManager").AddComponent<WorldManager>();
        world.DisableAnimations = level >= 2;
        world.IsJetpackEnabled = level == 3;
        world.StartSegmentIndex = 0;
        world.Segments = assets.Segments;
        world.BonusSegment = assets.BonusSegment;
        world.PowerUpManager = new PowerUps
        {
            Probability = 0.3f,
            PrefabPowerUpLife = assets.Life,
            PrefabPowerUpBonus = assets.BonusLevel,
            PrefabCollectAll = assets.CollectAll,
            PrefabDoublePoints = assets.DoublePoints,
            PrefabTower = assets.Tower,
            IsTowerSpawn = true,
            TowerSpawnProbability = 0.3f
        };

        new GameObject("GameManager").AddComponent<GameManager>().PlayerSpeedUp.BosstTime = 30;
        new GameObject("InputManager").AddComponent<InputManager>();
        new GameObject("TimeController").AddComponent<TimeController>();
        var score = new GameObject("ScoreScript").AddComponent<ScoreScript>();
        score.fireWorks = assets.Fireworks;
        score.worldManager = world.gameObject;
        var audio = new GameObject("Audio").AddComponent<Audio>();
        audio.DoubleTap = Make.Sound("DoubleTap", audio.transform);
        audio.UfoLandingSound = Make.Sound("UfoLanding", audio.transform);
        audio.PowerUpSound = Make.Sound("PowerUp", audio.transform);
        audio.AHitSound = Make.Sound("HitA", audio.transform);
        audio.BHitSound = Make.Sound("HitB", audio.transform);
        audio.JumpSound = Make.Sound("Jump", audio.transform);

        // Built last because the score and the camera follow both need the player object.
        var player = Player();
        score.player = player;
        Make.Set(follow, "target", player.transform);
    }

    // HUD places are given as seen on the screen; the HUD faces the camera, so its x runs the
    // other way.
    static Vector3 OnScreen(float x, float y, float z = 0)
    {
        // For example, OnScreen(-0.75, 0.5) gives (0.75, 0.5, 0), which is the left side on
        // screen.
        return new Vector3(-x, y, z);
    }

    void Hud(GameObject camera)
    {
        var go = Make.Node("HUD", null, 0, 0, 0);
        var hud = go.AddComponent<Hud>();
        go.AddComponent<HudPositionController>();
        hud.HudFrontMaterial = new Material("HudFront");
        hud.ScoreMesh = Make.Text("Score", go.transform, OnScreen(-0.75f, 0.5f), "0").gameObject;
        hud.CoinsMesh = Make.Text("Coins", go.transform, OnScreen(-0.75f, 0.4f), "0");
        hud.Timer = Make.Text("Clock", go.transform, OnScreen(0, 0.5f), "0:00").gameObject;
        hud.LifeBar = Make.Bar("LifeBar", go.transform, OnScreen(0.5f, 0.5f), 0.4f, 0.05f);
        var bar = hud.LifeBar;
        // The session keeps the bar with a refill action. 0.4 is the width the bar is made with.
        session.Meters.Add(new Session.Meter(bar, () => Make.Fill(bar, 0.4f)));
        hud.HeartInitialPosition = Make.Node("Hearts", go.transform, -0.3f, 0.4f, 0).transform;
        hud.HeartInitialPosition.localScale = new Vector3(0.15f, 0.15f, 0.15f);
        hud.heartsOffset = 0.1f;
        hud.PowerUpInitialPosition = Make.Node("PowerUps", go.transform, -0.6f, 0.3f, 0).transform;
        // All three timers sit at local zero under the same parent.
        hud.HudImmortal = PowerUpTimer("ImmortalTimer", hud.PowerUpInitialPosition, out hud.ImmortalTimer);
        hud.HudBonusLevel = PowerUpTimer("BonusLevelTimer", hud.PowerUpInitialPosition, out hud.BonusLevelTimer);
        hud.HudMultiplier = PowerUpTimer("DoublePointsTimer", hud.PowerUpInitialPosition, out hud.MultiplierTimer);
        var text = Make.Text("HudText", go.transform, new Vector3(0, 0, 0), string.Empty);
        text.renderer.enabled = false;
        // A hidden template for score popups.
        text.gameObject.AddComponent<Points>().zDistance = 4;
        hud.PointsPrefab = text.gameObject;

        // The pause button is Untagged, while the menu buttons are tagged PauseMenu. Each label
        // carries the same tag as its button.
        TouchBox("HUDPause", go.transform, OnScreen(0.85f, 0.48f), new Vector3(0.12f, 0.12f, 0.02f), "II", "Untagged");
        var pause = Make.Node("PauseMenu", go.transform, 0, 0, -4).AddComponent<PauseMenu>();
        pause.Resume = TouchBox("Resume", pause.transform, OnScreen(-1.5f, 0), new Vector3(1.2f, 0.6f, 0.1f), "Resume", "PauseMenu");
        pause.Restart = TouchBox("Restart", pause.transform, OnScreen(0, 0), new Vector3(1.2f, 0.6f, 0.1f), "Restart", "PauseMenu");
        pause.Quit = TouchBox("Quit", pause.transform, OnScreen(1.5f, 0), new Vector3(1.2f, 0.6f, 0.1f), "Quit", "PauseMenu");
    }

    static GameObject PowerUpTimer(string name, Transform parent, out TextMesh timer)
    {
        // The box drops "Timer" from its name, so "ImmortalTimer" becomes "Immortal". The text
        // keeps the full name and sits 0.1 to its right on screen.
        var go = Make.Box(name.Replace("Timer", string.Empty), parent, Vector3.zero, new Vector3(0.05f, 0.05f, 0));
        timer = Make.Text(name, go.transform, OnScreen(0.1f, 0), string.Empty);
        return go;
    }

    // A button the HUD's touch ray finds: on the touch layer, with a collider and a label.
    static GameObject TouchBox(string name, Transform parent, Vector3 at, Vector3 size, string label, string tag)
    {
        var go = Make.Box(name, parent, at, size);
        // HUD buttons go on TouchLayer; the player and pickups use layer 2, the Ignore Raycast
        // layer.
        go.layer = TouchLayer;
        go.tag = tag;
        go.AddComponent<BoxCollider>().size = size;
        Make.Text(name + "Label", go.transform, new Vector3(0, 0, 0.01f), label).tag = tag;
        return go;
    }

    GameObject Player()
    {
        var player = Make.Node("Player", null, 0, 0, 0);
        player.layer = 2;
        player.AddComponent<Rigidbody>();
        var body = player.AddComponent<CapsuleCollider>();
        body.radius = 0.5f;
        body.height = 1.7f;
        // A centre at half of the 1.7 height puts the capsule's base at the player's origin.
        body.center = new Vector3(0, 0.85f, 0);
        var move = player.AddComponent<PlayerMove>();
        move.jumpForce = 5;
        move.jumpTime = 0.5f;
        move.gravityDamping = -10;
        var animations = player.AddComponent<CharacterAnimations>();
        animations.Timers.SideJumpSpeed = 1;
        var manager = player.AddComponent<CharacterManager>();
        player.AddComponent<CharacterController>();
        player.AddComponent<CharacterCollision>();

        var triggers = Make.Node("Triggers", player.transform, 0, 0, 0);
        // Front spans y 0.6 to 1.6 and Buffor spans y 0.05 to 0.55, both 0.35 ahead. The side
        // boxes sit at x ±0.35, and the front corners combine both offsets.
        Part("Front", triggers.transform, new Vector3(0, 1.1f, 0.35f), new Vector3(0.5f, 1, 0.3f));
        Part("Buffor", triggers.transform, new Vector3(0, 0.3f, 0.35f), new Vector3(0.5f, 0.5f, 0.3f));
        Part("Left", triggers.transform, new Vector3(-0.35f, 0.85f, 0), new Vector3(0.2f, 1.4f, 0.5f));
        Part("Right", triggers.transform, new Vector3(0.35f, 0.85f, 0), new Vector3(0.2f, 1.4f, 0.5f));
        Part("FrontLeft", triggers.transform, new Vector3(-0.35f, 0.85f, 0.35f), new Vector3(0.2f, 1.4f, 0.3f));
        Part("FrontRight", triggers.transform, new Vector3(0.35f, 0.85f, 0.35f), new Vector3(0.2f, 1.4f, 0.3f));

        var position = Make.Node("CharacterPosition", player.transform, 0, 0, 0);
        Make.Node("SurfaceRay", position.transform, 0, 0, 0);
        // Surface probes: one at the origin, one 0.6 ahead and one 0.5 behind.
        Make.Node("FrontSurfaceRay", position.transform, 0, 0, 0.6f);
        Make.Node("BackRay", position.transform, 0, 0, -0.5f);
        move.CharacterPosition = position.transform;
        move.ImmportalParticles = Make.Particles("ImmortalEffect", position.transform, 0, 1, 0, false);

        var model = Make.Node("Model", position.transform, 0, 0, 0);
        // The model here is always Robots[0].
        var robot = (GameObject)Object.Instantiate(assets.Robots[0]);
        robot.transform.parent = model.transform;
        manager.Model = model;
        manager.Ufo = Ufo("Ufo", position.transform, 'y', 8, out manager.UfoTrail);
        manager.SpaceUfo = Ufo("SpaceUfo", position.transform, 'z', -10, out manager.SpaceUfoTrail);
        // SpaceUfo starts inactive; the other UFO is left active.
        manager.SpaceUfo.SetActive(false);
        manager.JetPackTool = Make.Box("JetPack", position.transform, new Vector3(0, 1.1f, -0.3f), new Vector3(0.4f, 0.5f, 0.2f)).transform;
        manager.MotorTool = Make.Box("Motor", position.transform, new Vector3(0, 0.2f, 0), new Vector3(0.5f, 0.3f, 1)).transform;
        manager.jetPackParticle = new[] { Make.Particles("JetPackFlame", manager.JetPackTool, 0, -0.4f, 0) };
        manager.TrailLeft = Make.Node("TrailLeft", position.transform, -0.3f, 1, 0);
        manager.TrailRigt = Make.Node("TrailRight", position.transform, 0.3f, 1, 0);
        manager.FireLeft = Make.Particles("FireLeft", position.transform, -0.3f, 0.8f, 0);
        manager.FireRight = Make.Particles("FireRight", position.transform, 0.3f, 0.8f, 0);
        manager.Energy = Make.Particles("Energy", position.transform, 0, 1, 0, false);
        manager.LifeUp = Make.Particles("LifeUp", position.transform, 0, 1, 0, false);
        return player;
    }

    static void Part(string name, Transform triggers, Vector3 center, Vector3 size)
    {
        var part = Make.Node(name, triggers, 0, 0, 0);
        var box = part.AddComponent<BoxCollider>();
        box.isTrigger = true;
        box.center = center;
        box.size = size;
        part.AddComponent<PartCollision>();
    }

    // A UFO whose clip moves its trail away; the robot is carried off on the trail.
    static GameObject Ufo(string name, Transform parent, char axis, float distance, out Transform trail)
    {
        var go = Make.Node(name, parent, 0, 0, 0);
        trail = Make.Node("Trail", go.transform, 0, 0, 0).transform;
        Make.Box(name + "Body", go.transform, new Vector3(0, 3, 0), new Vector3(2, 0.5f, 2));
        Make.Animate(go, Make.Move("fly away", "Trail", axis, 0, distance, 2.5f));
        return go;
    }
}
