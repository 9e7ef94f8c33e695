/*
 * Builds the level as a tree of prefab segments that grows ahead of the player and is pruned
 * behind them. Start and ResetMap place a root segment at the origin, then GenerateMap attaches
 * one child per exit to every leaf in EndSegments, one level per pass, until CreatedDepth reaches
 * GenerationDepth. CreateNode places each child by taking its rotation from the exit direction and
 * aligning its entrance with the parent's exit through ConnectionPosition. When moveToNextNode
 * follows one exit, the other branches are queued in ToDelete and destroyed on the next move, and
 * OnNodeChange raises GenerationDepth so one more level grows. Bonus mode swaps every segment for
 * BonusSegment and rebuilds the map through ResetMap.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The sign picks the side and integer division by two picks the axis: in ConnectionPosition, North
/// and South give 0, East gives -1 and West gives 1.
/// </summary>
public enum WorldDirection
{
    North = -1,
    East = -2,
    West = 2,
    South = 1,
}

public enum MovmentMode
{
    Run,
    Fly,
    Swim
}

public class WorldManager : SingletonBehaviour<WorldManager>
{
    /// <summary>
    /// One generator shared by prefab choice and all collectable rolls in GenerateMap.
    /// </summary>
    public static System.Random Random = new System.Random();

    public bool BonusLevelEnabled;
    public PowerUps PowerUpManager;
    public bool DisableAnimations;
    public bool IsJetpackEnabled;

    /// <summary>
    /// World units per prefab grid cell; ConnectionPosition multiplies a prefab's Width and Height
    /// by these.
    /// </summary>
    public float SegmentWidth = 5.0f;
    public float SegmentHeight = 5.0f;
    /// <summary>
    /// Replaces SegmentHeight in ConnectionPosition while the bonus level is on.
    /// </summary>
    public float BonusSegmentHeight = 9.8f;

    public int BonusGenerationDepth = 5;
    /// <summary>
    /// Levels to grow below the root; OnNodeChange adds one per move so generation stays ahead of
    /// the player.
    /// </summary>
    public int GenerationDepth = 3;
    /// <summary>
    /// Levels generated since the last reset; GenerateMap loops until this reaches GenerationDepth.
    /// </summary>
    private int CreatedDepth;

    public MapNode currentNode { get; protected set; }
    private MapNode StartSegment;
    /// <summary>
    /// Current leaves, the segments whose exits have no children yet; GenerateMap replaces the
    /// whole list on each pass.
    /// </summary>
    private LinkedList<MapNode> EndSegments = new LinkedList<MapNode>();
    /// <summary>
    /// Segment objects kept for one more move, so the segment the player just left is not destroyed
    /// while they are still on it.
    /// </summary>
    private List<GameObject> ToDelete = new List<GameObject>();

    public int StartSegmentIndex = 6;
    public PrefabPrototype[] Segments;

    public PrefabPrototype BonusSegment;

    public bool Debug_ResetMap;
    public bool Debug_IsDefaultPrefabEnabled = false;
    public int Debug_DefaultPrefabNum = 0;

    /// <summary>
    /// Animacja tunelu BonusLevel
    /// </summary>
    private float _bonusLevelAnimationTime;

    void Awake()
    {
        SingletonBehaviour<PlayerMove>.Instance.isJetPack = IsJetpackEnabled;
    }

    void Start()
    {
        // GenerationDepth is not reset here, so the first map uses the inspector depth even in
        // bonus mode.
        StartSegment = new MapNode() { Position = new Vector3(0, 0, 0), NodePrefab = BonusLevelEnabled ? BonusSegment : Segments[StartSegmentIndex] };

        StartSegment.RelatedNode = (GameObject)Instantiate(StartSegment.NodePrefab.Prefab);
        StartSegment.RelatedNode.transform.position = new Vector3(0, 0, 0);
        StartSegment.RelatedNode.transform.parent = transform;
        EndSegments.AddFirst(StartSegment);
        GenerateMap();
        currentNode = StartSegment;

        // The bonus tunnel clip length is read from BonusSegment even on a normal start, so
        // BonusSegment must be assigned.
        _bonusLevelAnimationTime = BonusSegment.Prefab.transform.FindChild("bonus_level").GetComponent<Animation>()["Take 001"].length;
    }

    /// <summary>
    /// Returns a connection point's offset from the segment's center, in world units and turned by
    /// the segment's rotation.
    /// </summary>
    public Vector3 ConnectionPosition(MapNode Segment, ConnectionPoint ex)
    {
        float x, y;
        float H = 0;

        if (BonusLevelEnabled)
            H = BonusSegmentHeight;
        else
             H = SegmentHeight;
            

        // C# division truncates toward zero, so North and South give 0 and put the point on a top
        // or bottom edge, while East and West give -1 or 1 and put it on a side edge.
        if ((int)ex.Direction / 2 == 0)
        {
            // Adding 0.5 takes the cell's center, and subtracting half the width centers the edge.
            // Example: SegmentWidth 5, Width 3 and Field 2 give 12.5 - 7.5 = 5.
            x = (ex.Field + 0.5f) * SegmentWidth - Segment.NodePrefab.Width * SegmentWidth * 0.5f;
            // With H 5 and Height 2, North gives y = -1 * 2.5 * 2 = -5.
            y = ((int)ex.Direction) * H / 2.0f * Segment.NodePrefab.Height;
        }
        else
        {
            x = (int)ex.Direction / 2 * SegmentWidth / 2.0f * Segment.NodePrefab.Width;
            y = (ex.Field + 0.5f) * H - Segment.NodePrefab.Height * H * 0.5f;
        }

        // y is negated into z, so the North example becomes (5, 0, 5).
        Vector3 Pos = new Vector3(x, 0, -y);

        if (Segment.Rotation != 0)
        {
            // Each step is a quarter turn about the up axis; Rotation is never reduced modulo 4,
            // and the angle absorbs larger values.
            Quaternion Rotation = Quaternion.AngleAxis(Segment.Rotation * -90, Vector3.up);
            Pos = Rotation * Pos;
        }

        return Pos;
    }

    void Update()
    {
        if (Debug_ResetMap)
        {
            ResetMap();
            Debug_ResetMap = false;
        }

        if (BonusLevelEnabled)
        {
            // Wraps the clock by one clip length: with a length of 2, a time of 2.3 becomes 0.3.
            BonusLevelController.animationTime += Time.deltaTime;
            if (BonusLevelController.animationTime > _bonusLevelAnimationTime)
            {
                BonusLevelController.animationTime -= _bonusLevelAnimationTime;
            }
        }
    }

    /// <summary>
    /// navMeshNum must be a valid index into currentNode.NodeExits.
    /// </summary>
    public void moveToNextNode(int navMeshNum = 0)
    {
        // Destroys what the previous move queued; the segment being left now is only queued here.
        foreach (var d in ToDelete)
        {
            Destroy(d);
        }

        ToDelete.Clear();

        var nextNode = currentNode.NodeExits[navMeshNum];
        // Prunes every unchosen exit with its whole subtree, which also removes its leaves from
        // EndSegments so they are never grown.
        foreach (var en in currentNode.NodeExits)
        {
            if (nextNode != en)
                DestroyRecursivly(en);
        }
        ToDelete.Add(currentNode.RelatedNode);
        currentNode = nextNode;

        OnNodeChange(currentNode);
    }

    /// <summary>
    /// Usuwa n i wszystkie dzieci
    /// </summary>
    private void DestroyRecursivly(MapNode n)
    {
        // Children go first; the node is then dropped from the leaves, and its object is destroyed
        // on the next move.
        foreach (var n2 in n.NodeExits)
            DestroyRecursivly(n2);
        EndSegments.Remove(n);

        ToDelete.Add(n.RelatedNode);
    }

    public void OnNodeChange(MapNode CurrentNode)
    {
        // Raising the target by one makes GenerateMap run a single pass over the current leaves.
        GenerationDepth += 1;
        GenerateMap();
    }

    private void GenerateMap()
    {
        // Every leaf gets a child per exit, so each level's size multiplies by the prefabs' exit
        // counts.
        while (CreatedDepth < GenerationDepth)
        {
            // New leaves are collected separately, so EndSegments is not changed while it is being
            // iterated.
            LinkedList<MapNode> tmp = new LinkedList<MapNode>();

            foreach (var en in EndSegments)
            {
                foreach (var ex in en.NodePrefab.Exits)
                {
                    var ns = CreateNode(GetRandomPrefab(), en, ex);
                    if (BonusLevelEnabled)
                    {
                        ns.RelatedNode.transform.FindChild("Collectable").GetComponent<CollectableManager>().SetCollectable(true, false, CollectableManager.PowerUpType.None);
                    }
                    else
                    {
                        double x = Random.NextDouble();
                        bool spawnTower = false;
                        // The tower roll is independent of the power-up roll, and Random is
                        // advanced only when tower spawning is on.
                        if (PowerUpManager.IsTowerSpawn &&
                            Random.NextDouble() < PowerUpManager.TowerSpawnProbability)
                            spawnTower = true;

                        if (x < PowerUpManager.Probability)
                        {
                            x = Random.NextDouble();
                            CollectableManager.PowerUpType powerUp = CollectableManager.PowerUpType.None;
                            // Thresholds are checked in order as cumulative bounds: with Life 0.1
                            // and BonusLevel 0.25, x = 0.2 gives BonusLevel; an x above every
                            // bound keeps None.
                            if (x < PowerUpManager.LifeSpawnProbability)
                                powerUp = CollectableManager.PowerUpType.Life;
                            else if (x < PowerUpManager.BonusLevelSpawnProbability)
                                powerUp = CollectableManager.PowerUpType.BonusLevel;
                            else if (x < PowerUpManager.DoublePointsSpawnProbability)
                                powerUp = CollectableManager.PowerUpType.DoublePoints;
                            else if (x < PowerUpManager.CollectAllSpawnProbability)
                                powerUp = CollectableManager.PowerUpType.CollectAll;
                            ns.RelatedNode.transform.FindChild("Collectable").GetComponent<CollectableManager>().SetCollectable(false, spawnTower, powerUp);
                        }
                        else
                        {
                            ns.RelatedNode.transform.FindChild("Collectable").GetComponent<CollectableManager>().SetCollectable(false, spawnTower, CollectableManager.PowerUpType.None);
                        }
                    }
                    tmp.AddLast(ns);
                    // The order in NodeExits follows the prefab's Exits, which is the index that
                    // moveToNextNode uses.
                    en.NodeExits.Add(ns);
                }
            }

            CreatedDepth++;
            EndSegments = tmp;
        }
    }

    private MapNode CreateNode(PrefabPrototype Prototype, MapNode Previous, ConnectionPoint Exit)
    {
        MapNode Node = new MapNode() { NodePrefab = Prototype };
        // Rotation accumulates along the path: East adds a quarter turn, South a half, West three
        // quarters, and North none.
        Node.Rotation = Previous.Rotation;
        switch (Exit.Direction)
        {
            case WorldDirection.North:
                break;
            case WorldDirection.East:
                Node.Rotation += 1;
                break;
            case WorldDirection.South:
                Node.Rotation += 2;
                break;
            case WorldDirection.West:
                Node.Rotation += 3;
                break;
        }
        Node.Position = RelativePosition(Previous, Node, Exit) + Previous.Position;

        Node.RelatedNode = (GameObject)Instantiate(Node.NodePrefab.Prefab);
        Node.RelatedNode.transform.parent = transform;
        Node.RelatedNode.transform.position = Node.Position;
        Node.RelatedNode.transform.Rotate(0, 0, -90 * Node.Rotation);

        return Node;
    }

    private Vector3 RelativePosition(MapNode First, MapNode Second, ConnectionPoint Exit)
    {
        // Subtracting the new segment's entrance offset from the parent's exit offset gives the
        // new center relative to the parent's center, so the two points meet.
        return ConnectionPosition(First, Exit) - ConnectionPosition(Second, Second.NodePrefab.Entrance);
    }

    private PrefabPrototype GetRandomPrefab()
    {
        if (BonusLevelEnabled)
        {
            return BonusSegment;
        }

        if (Debug_IsDefaultPrefabEnabled)
        {
            return Segments[Mathf.Clamp(Debug_DefaultPrefabNum, 0, Segments.Length - 1)];
        }

        // Random.Next() is never negative, so the remainder is a valid index; an empty Segments
        // array makes the modulo throw.
        return Segments[Random.Next() % Segments.Length];
    }

    private void ResetMap()
    {
        // All segment objects are parented here, so this clears the whole map.
        foreach (Transform child in transform)
            Destroy(child.gameObject);

        CreatedDepth = 0;

        if (BonusLevelEnabled)
            GenerationDepth = BonusGenerationDepth;
        else
            GenerationDepth = 2;

        StartSegment = new MapNode() { Position = new Vector3(0, 0, 0), NodePrefab = BonusLevelEnabled ? BonusSegment : Segments[StartSegmentIndex] };

        StartSegment.RelatedNode = (GameObject)Instantiate(StartSegment.NodePrefab.Prefab);
        StartSegment.RelatedNode.transform.position = new Vector3(0, 0, 0);
        StartSegment.RelatedNode.transform.parent = transform;
        EndSegments.Clear();
        EndSegments.AddFirst(StartSegment);
        GenerateMap();
        currentNode = StartSegment;

        // Keeps the player's x and y and sets z to 5.
        SingletonBehaviour<PlayerMove>.Instance.transform.position = new Vector3(SingletonBehaviour<PlayerMove>.Instance.transform.position.x, SingletonBehaviour<PlayerMove>.Instance.transform.position.y, 5);
    }

    public void OnBonusLevel()
    {
        // The flag must be set before ResetMap, which picks the root prefab and depth from it.
        BonusLevelEnabled = true;
        ResetMap();
    }

    public void OnNormalLevel(bool wasBonusLevel)
    {
        BonusLevelEnabled = false;
        ResetMap();

        SingletonBehaviour<PlayerMove>.Instance.StartRun(!wasBonusLevel);
    }

    public void CloseBonusLevel()
    {
        // This only forwards the call to GameManager.
        SingletonBehaviour<GameManager>.Instance.OnBonusLevelExit();
    }

}
