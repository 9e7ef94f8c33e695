// The assets (prefabs) the scenes hand to the game's scripts, made once, with blank placeholder art:
// the six robots, the coin, the power-ups, fireworks, and the track pieces with their coins.
using System.Collections.Generic;
using UnityEngine;

class Assets
{
    public const float LaneWidth = 0.95f;
    public const float PieceLength = 20;

    public readonly GameObject[] Robots = new GameObject[6];
    public GameObject Coin, Life, BonusLevel, CollectAll, DoublePoints, Tower, Fireworks;
    public PrefabPrototype[] Segments;
    public PrefabPrototype BonusSegment;

    // Every clip that CharacterAnimations and the menu play, with its length and wrap mode.
    static readonly KeyValuePair<string, float>[] RobotClips =
    {
        new KeyValuePair<string, float>("run", 0.8f), new KeyValuePair<string, float>("jump_left", 0.4f),
        new KeyValuePair<string, float>("jump_right", 0.4f), new KeyValuePair<string, float>("jump", 0.8f),
        new KeyValuePair<string, float>("roll", 0.8f), new KeyValuePair<string, float>("front_collision", 1),
        new KeyValuePair<string, float>("left_collision", 0.5f), new KeyValuePair<string, float>("half_collision", 0.5f),
        new KeyValuePair<string, float>("fly", 1), new KeyValuePair<string, float>("dive_once", 1),
        new KeyValuePair<string, float>("dive", 1), new KeyValuePair<string, float>("jet_pack", 1),
        new KeyValuePair<string, float>("salto", 0.8f)
    };

    public Assets()
    {
        // Held true only while the prefabs are built. The finally block clears it even if building
        // throws.
        Engine.AssetMode = true;
        try
        {
            for (int i = 0; i < Robots.Length; i++)
                Robots[i] = Robot("Robot" + i);
            // Coin must exist before the pieces, because Coins instantiates it.
            Coin = Pickup("Item", "Coin");
            Life = Pickup("Life", "Life");
            Life.GetComponent<Collectable>().DontHideObject = true;
            BonusLevel = Pickup("BonusLevel", "BonusLevel");
            DoublePoints = Pickup("DoublePoints", "DoublePoints");
            CollectAll = MakeCollectAll();
            Tower = MakeTower();
            Fireworks = Make.Particles("Fireworks", null, 0, 0, 0).gameObject;
            // The index equals the Piece kind, 0 to 3.
            Segments = new[] { Piece(0), Piece(1), Piece(2), Piece(3) };
            BonusSegment = MakeBonusPiece();
        }
        finally
        {
            Engine.AssetMode = false;
        }
    }

    static GameObject Robot(string name)
    {
        var root = Make.Node(name, null, 0, 0, 0);
        var animation = root.AddComponent<Animation>();
        foreach (var clip in RobotClips)
        {
            // run, fly and dive loop; front_collision holds its last frame; every other clip plays
            // once.
            bool loops = clip.Key == "run" || clip.Key == "fly" || clip.Key == "dive";
            var mode = loops ? WrapMode.Loop : clip.Key == "front_collision" ? WrapMode.ClampForever : WrapMode.Once;
            animation.AddClip(Make.Clip(clip.Key, clip.Value, mode), clip.Key);
        }
        var body = Make.Node("Body", root.transform, 0, 0.85f, 0);
        body.AddComponent<SkinnedMeshRenderer>().material = Make.Plain;
        var spine = Make.Node("Bip01 Spine2", root.transform, 0, 1.1f, 0);
        var left = Make.Node("Bip01 LArm2", spine.transform, -0.3f, 0, 0);
        var right = Make.Node("Bip01 RArm2", spine.transform, 0.3f, 0, 0);
        Make.Node("Bip01 LArmPalm", left.transform, -0.2f, -0.3f, 0);
        Make.Node("Bip01 RArmPalm", right.transform, 0.2f, -0.3f, 0);
        return root;
    }

    // A pickup: a trigger on the ignore-raycast layer, tagged as CharacterCollision reads it, with
    // the Collectable's display, HUD display, idle clip and effect.
    static GameObject Pickup(string name, string tag)
    {
        var root = Make.Node(name, null, 0, 0, 0);
        root.tag = tag;
        root.layer = 2;
        var trigger = root.AddComponent<BoxCollider>();
        trigger.isTrigger = true;
        trigger.size = new Vector3(0.5f, 0.5f, 0.5f);
        var collectable = root.AddComponent<Collectable>();
        collectable.displayObject = Make.Box("Display", root.transform, Vector3.zero, new Vector3(0.4f, 0.4f, 0.1f)).transform;
        var hud = Make.Box("HudDisplay", root.transform, Vector3.zero, new Vector3(0.4f, 0.4f, 0.1f));
        hud.renderer.enabled = false;
        collectable.hudDisplayObject = hud.transform;
        collectable.animation = Make.Animate(root, Make.Clip("idle", 2, WrapMode.Loop));
        collectable.ParticleEffect = Make.Particles("Effect", root.transform, 0, 0, 0);
        return root;
    }

    static GameObject MakeCollectAll()
    {
        var root = Pickup("CollectAll", "CollectAll");
        var wave = Make.Box("wave", root.transform, Vector3.zero, new Vector3(5, 2, 1));
        wave.renderer.enabled = false;
        var sweep = wave.AddComponent<BoxCollider>();
        sweep.isTrigger = true;
        sweep.enabled = false;
        sweep.size = new Vector3(5, 2, 1);
        // Unity sends trigger messages only when one side has a Rigidbody. The wave carries its
        // own so its sweep collider reports hits.
        wave.AddComponent<Rigidbody>();
        wave.AddComponent<WaveController>().WaveSpeed = 20;
        root.GetComponent<Collectable>().Wave = wave;
        return root;
    }

    // A tower in a lane: its body is an obstacle, and its clip shoots the bullet down the lane.
    static GameObject MakeTower()
    {
        var root = Make.Box("Tower", null, new Vector3(0, 0, 0), new Vector3(0.8f, 2, 0.8f));
        root.tag = "Obstacle";
        root.layer = 2;
        var body = root.AddComponent<BoxCollider>();
        body.center = new Vector3(0, 0.5f, 0);
        body.size = new Vector3(0.8f, 2, 0.8f);
        var bullet = Make.Box("Bullet", root.transform, new Vector3(0, -0.2f, 0), new Vector3(0.3f, 0.3f, 0.3f));
        bullet.tag = "Obstacle";
        var shot = bullet.AddComponent<BoxCollider>();
        shot.isTrigger = true;
        shot.size = new Vector3(0.3f, 0.3f, 0.3f);
        Make.Animate(root, Make.Move("Take 001", "Bullet", 'z', 0, -20, 2));
        var tower = root.AddComponent<TowerController>();
        tower.bullet = bullet;
        var bulletController = bullet.AddComponent<BulletController>();
        bulletController.parent = tower;
        bulletController.explosion = Make.Particles("Explosion", root.transform, 0, 0, 0, false);
        return root;
    }

    // A spline mesh of two rows of points along the piece, as SplineManager reads it.
    static GameObject Spline(Transform parent, float length)
    {
        var go = Make.Node("Spline", parent, 0, 0, 0);
        go.tag = "SplineMesh";
        var points = new List<Vector3>();
        // Two rows of 21 points: row 0 at x 0, row 1 at x LaneWidth, running z from -length/2 to
        // length/2. For length 20, z goes -10, -9 … 10. The mesh has vertices only.
        for (int row = 0; row < 2; row++)
            for (int i = 0; i <= 20; i++)
                points.Add(new Vector3(row * LaneWidth, 0, -length / 2 + length * i / 20));
        go.AddComponent<MeshFilter>().sharedMesh = new Mesh { name = "spline", vertices = points.ToArray() };
        return go;
    }

    static void Obstacle(string name, Transform parent, int lane, float z, float bottom, float height)
    {
        var size = new Vector3(0.8f, height, 0.4f);
        // The centre is lifted by half the height so the base sits at bottom. For example, the Bar
        // with bottom 1.2 and height 1.2 spans 1.2 to 2.4. Lane -1 sits at x -0.95.
        var go = Make.Box(name, parent, new Vector3(lane * LaneWidth, bottom + height / 2, z), size);
        go.tag = "Obstacle";
        go.layer = 2;
        go.AddComponent<BoxCollider>().size = size;
    }

    // A group of coins in a lane; a tower spawn point when asked.
    void Coins(Transform collectables, int lane, float from, float to, float step, bool towerSpawn = false)
    {
        // Named by the current child count: Group0, Group1 and so on.
        var group = Make.Node("Group" + collectables.childCount, collectables, 0, 0, 0);
        var coins = group.AddComponent<CollectableGroup>();
        coins.OpponentSpawnPoint = towerSpawn;
        // The 0.01 margin keeps the last coin despite float step error. For example, -8..8 step 2
        // gives 9 coins, and 6..9 step 1.5 gives z 6, 7.5 and 9.
        for (float z = from; z <= to + 0.01f; z += step)
        {
            var coin = (GameObject)Object.Instantiate(Coin);
            coin.transform.parent = group.transform;
            coin.transform.localPosition = new Vector3(lane * LaneWidth, 0.5f, z);
        }
    }

    static void Ground(Transform piece, float length)
    {
        // The top of the ground is at y 0. Its 4-unit width covers three lanes spaced 0.95 apart.
        Make.Box("Ground", piece, new Vector3(0, -0.5f, 0), new Vector3(4, 1, length)).AddComponent<BoxCollider>().size = new Vector3(4, 1, length);
    }

    // Pieces 20 long and one cell wide: plain, a low barrier, a wall and a high bar, a tower spot.
    PrefabPrototype Piece(int kind)
    {
        var root = Make.Node("Piece" + kind, null, 0, 0, 0);
        Spline(root.transform, PieceLength);
        Ground(root.transform, PieceLength);
        var collectables = Make.Node("Collectable", root.transform, 0, 0, 0);
        collectables.AddComponent<CollectableGenerator>().CoinPrefab = Coin;
        // Kind 0 puts coins in all lanes. Kind 1 has a 0.5 high centre barrier. Kind 2 has a left
        // wall at z 2 and a right bar at z -3. Any other kind adds a tower-spawn coin group in the
        // centre.
        if (kind == 0)
            for (int lane = -1; lane <= 1; lane++)
                Coins(collectables.transform, lane, -8, 8, 2);
        else if (kind == 1)
        {
            Obstacle("Barrier", root.transform, 0, 0, 0, 0.5f);
            Coins(collectables.transform, -1, -8, 8, 2);
            Coins(collectables.transform, 1, -8, 8, 2);
        }
        else if (kind == 2)
        {
            Obstacle("Wall", root.transform, -1, 2, 0, 2.2f);
            Obstacle("Bar", root.transform, 1, -3, 1.2f, 1.2f);
            Coins(collectables.transform, 0, -8, 8, 2);
        }
        else
        {
            Coins(collectables.transform, -1, -8, 8, 2);
            Coins(collectables.transform, 1, -8, 8, 2);
            Coins(collectables.transform, 0, 6, 9, 1.5f, true);
        }
        collectables.AddComponent<CollectableManager>();
        return Prototype(root, 4);
    }

    // The bonus tunnel: its clip, a spline 19.6 long, and a generator that lays the coin path.
    PrefabPrototype MakeBonusPiece()
    {
        var root = Make.Node("BonusPiece", null, 0, 0, 0);
        var tunnel = Make.Node("bonus_level", root.transform, 0, 0, 0);
        Make.Animate(tunnel, Make.Clip("Take 001", 4, WrapMode.Loop));
        tunnel.AddComponent<BonusLevelController>();
        Spline(root.transform, 19.6f);
        Ground(root.transform, 19.6f);
        // Starts at z -9.8, the near end of the 19.6 long spline.
        var collectables = Make.Node("Collectable", root.transform, 0, 0.6f, -9.8f);
        var generator = collectables.AddComponent<CollectableGenerator>();
        generator.CoinPrefab = Coin;
        // Matches the generator's line spacing to the lanes.
        generator.distanceBetweenLines = LaneWidth;
        collectables.AddComponent<CollectableManager>();
        return Prototype(root, 2);
    }

    static PrefabPrototype Prototype(GameObject prefab, int height)
    {
        // Every piece enters from the south and leaves to the north at field 0, so the pieces
        // chain in a straight line.
        return new PrefabPrototype
        {
            Width = 1,
            Height = height,
            Prefab = prefab,
            Entrance = new ConnectionPoint { Direction = WorldDirection.South, Field = 0 },
            Exits = new[] { new ConnectionPoint { Direction = WorldDirection.North, Field = 0 } }
        };
    }
}
