// A run of the game: makes the assets, registers and loads the scenes, runs frames of 1/60 s and
// turns typed commands into the player's touches; `screen` tells what a player would see.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using Prime31;
using UnityEngine;

/// <summary>
/// Scene builders fill Marks, Meters and Materials, and Clear empties them before each scene is
/// built. As a result, Screen only reports objects of the loaded scene.
/// </summary>
public class Session
{
    /// <summary>
    /// One frame is 1/60 s. Wait turns seconds into this many frames.
    /// </summary>
    public const float FrameTime = 1f / 60;
    /// <summary>
    /// The length of a swipe, in screen pixels.
    /// </summary>
    const float SwipeLength = 120;

    /// <summary>
    /// Pairs a bar with a function for its fill as a fraction, which Screen prints as a percent
    /// whenever the bar renders.
    /// </summary>
    internal sealed class Meter
    {
        public readonly GameObject Bar;
        public readonly Func<float> Fill;

        public Meter(GameObject bar, Func<float> fill)
        {
            Bar = bar;
            Fill = fill;
        }
    }

    internal readonly List<GameObject> Marks = new List<GameObject>();
    internal readonly List<Meter> Meters = new List<Meter>();
    internal readonly List<GameObject> Materials = new List<GameObject>();
    /// <summary>
    /// Shared materials that Shop hands to the upgrade Use buttons.
    /// </summary>
    internal readonly Material Active = new Material("Active"), Inactive = new Material("Inactive");

    readonly TextWriter output;
    readonly bool verbose;
    Assets assets;

    public Session(TextWriter output, bool verbose)
    {
        this.output = output;
        this.verbose = verbose;
        // Both handlers write to the same output as the command replies.
        Engine.Logged += OnLogged;
        Engine.UrlOpened += url => output.WriteLine("open " + url);
    }

    void OnLogged(LogType type, string message)
    {
        // Plain log lines are printed only with --verbose. Every other log type is printed:
        // exceptions as "exception:" and all the rest, warnings included, as "error:".
        if (type == LogType.Log)
        {
            if (verbose)
                output.WriteLine("log: " + message);
        }
        else
            output.WriteLine((type == LogType.Exception ? "exception: " : "error: ") + message);
    }

    public void Start()
    {
        Engine.NameLayer(8, "Character");
        Engine.NameLayer(LevelScene.TouchLayer, "Touch");
        assets = new Assets();
        // The Facebook app is registered with the appID and fbAppName static fields read from
        // FacebookMgr.
        Facebook.RegisterApp((string)Make.Static(typeof(FacebookMgr), "appID"), (string)Make.Static(typeof(FacebookMgr), "fbAppName"));
        Engine.RegisterScene(0, "menu", () => { Clear(); MenuScene.Build(this, assets); });
        for (int level = 1; level <= 3; level++)
        {
            int index = level;
            // index is copied inside the loop because a for variable is shared by all iterations.
            // Without the copy, every lambda would see 4 once the loop ends.
            Engine.RegisterScene(index, "level" + index, () => { Clear(); LevelScene.Build(this, assets, index); });
        }
        Application.LoadLevel(0);
        // Sixty frames let the menu start up before the first command is read.
        Wait(1);
    }

    void Clear()
    {
        Marks.Clear();
        Meters.Clear();
        Materials.Clear();
    }

    public void Quit()
    {
        Engine.Quit();
    }

    // One command; false when it was quit.
    public bool Do(string line)
    {
        // A null separator splits on any whitespace. rest keeps the text after the first word with
        // its inner spacing, which "type" relies on.
        var words = line.Trim().Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0)
            return true;
        string command = words[0].ToLowerInvariant();
        string rest = line.Trim().Substring(words[0].Length).Trim();
        float number;
        switch (command)
        {
            // A failed when guard falls through to default. For example, "tap" with no name is
            // reported as an unknown command.
            case "tap" when words.Length == 2:
                TapAt(words[1], 0, 0);
                break;
            case "drag" when words.Length == 4 && Number(words[2], out float dx) && Number(words[3], out float dy):
                Drag(words[1], dx, dy);
                break;
            case "swipe" when words.Length == 2 && Direction(words[1]) != Vector2.zero:
                Swipe(Direction(words[1]));
                break;
            case "doubletap":
                DoubleTap();
                break;
            // Only x of the acceleration is set, with z -1. A single frame is run so the game
            // reads it.
            case "tilt" when words.Length == 2 && Number(words[1], out number) && number >= -1 && number <= 1:
                Input.acceleration = new Vector3(number, 0, -1);
                Frame();
                break;
            case "type" when rest.Length > 0:
                Engine.TypedText = rest;
                Frame();
                break;
            case "wait" when words.Length == 2 && Number(words[1], out number) && number >= 0:
                Wait(number);
                break;
            case "screen":
                output.Write(Screen());
                break;
            case "help":
                output.WriteLine("tap NAME | drag NAME DX DY | swipe left|right|up|down | doubletap | tilt X | type TEXT | wait SECONDS | screen | help | quit");
                break;
            case "quit":
                return false;
            default:
                output.WriteLine("unknown command: " + line.Trim() + " (type help)");
                break;
        }
        output.Flush();
        return true;
    }

    static bool Number(string word, out float value)
    {
        // The invariant culture makes "0.5" parse the same way whatever the machine's locale.
        return float.TryParse(word, NumberStyles.Float, CultureInfo.InvariantCulture, out value);
    }

    /// <summary>
    /// Vector2.zero marks an unknown word. Do uses it to reject the swipe.
    /// </summary>
    static Vector2 Direction(string word)
    {
        switch (word.ToLowerInvariant())
        {
            case "left": return new Vector2(-1, 0);
            case "right": return new Vector2(1, 0);
            case "up": return new Vector2(0, 1);
            case "down": return new Vector2(0, -1);
            default: return Vector2.zero;
        }
    }

    void Frame(params Touch[] touches)
    {
        // Called with no touches, this runs a frame in which no finger is down.
        Engine.Touches = touches;
        Engine.Frame(FrameTime);
    }

    public void Wait(float seconds)
    {
        // The frame count is rounded, so wait 0.5 runs 30 frames and wait 0.001 runs none.
        for (int i = (int)Math.Round(seconds / FrameTime); i > 0; i--)
            Frame();
    }

    static Touch Finger(Vector2 at, TouchPhase phase)
    {
        return new Touch(0, at, phase);
    }

    // Where the named object shows on the screen, or nothing when it is not in view.
    Vector2? Place(string name)
    {
        // The first active object with the name whose centre projects in front of the camera and
        // inside the screen wins. The centre comes from the collider if there is one, then the
        // renderer, and otherwise the position.
        var view = Camera.main;
        if (view == null)
            return null;
        foreach (var g in Engine.SceneObjects.Where(g => g.name == name && g.activeInHierarchy))
        {
            var center = g.collider != null ? g.collider.bounds.center : g.renderer != null ? g.renderer.bounds.center : g.transform.position;
            var p = view.WorldToScreenPoint(center);
            if (p.z > view.nearClipPlane && p.x >= 0 && p.x <= UnityEngine.Screen.width && p.y >= 0 && p.y <= UnityEngine.Screen.height)
                return new Vector2(p.x, p.y);
        }
        return null;
    }

    Vector2? Target(string name)
    {
        var at = Place(name);
        if (at == null)
            output.WriteLine(Engine.SceneObjects.Any(g => g.name == name && g.activeInHierarchy) ? name + " is not on the screen" : "there is no " + name + " here");
        return at;
    }

    // A touch where the named object shows, moved by the given pixels: it begins, then ends.
    public bool TapAt(string name, float dx, float dy)
    {
        var at = Target(name);
        if (at == null)
            return false;
        var p = at.Value + new Vector2(dx, dy);
        // A tap takes two frames: Began in one and Ended in the next, at the same point.
        Frame(Finger(p, TouchPhase.Began));
        Frame(Finger(p, TouchPhase.Ended));
        return true;
    }

    void Drag(string name, float dx, float dy)
    {
        var at = Target(name);
        if (at == null)
            return;
        var from = at.Value;
        var by = new Vector2(dx, dy);
        Frame(Finger(from, TouchPhase.Began));
        // A drag takes 12 frames. After Began come ten Moved steps of a tenth each, so dx 100
        // moves 10, 20 and so on up to 100, and then Ended comes at the full offset.
        for (int i = 1; i <= 10; i++)
            Frame(Finger(from + by * (i / 10f), TouchPhase.Moved));
        Frame(Finger(from + by, TouchPhase.Ended));
    }

    void Swipe(Vector2 direction)
    {
        // A swipe takes four frames: Began, Moved halfway, Moved at 120 pixels, and Ended there.
        var by = direction * SwipeLength;
        var from = FreePlace(by);
        Frame(Finger(from, TouchPhase.Began));
        Frame(Finger(from + by * 0.5f, TouchPhase.Moved));
        Frame(Finger(from + by, TouchPhase.Moved));
        Frame(Finger(from + by, TouchPhase.Ended));
    }

    void DoubleTap()
    {
        var at = FreePlace(Vector2.zero);
        Frame(Finger(at, TouchPhase.Began));
        Frame(Finger(at, TouchPhase.Ended));
        // An empty frame separates the two taps.
        Frame();
        Frame(Finger(at, TouchPhase.Began));
        Frame(Finger(at, TouchPhase.Ended));
    }

    // A place where neither the touch nor its end lands on a button, nearest the middle.
    Vector2 FreePlace(Vector2 by)
    {
        // Candidate points lie on square rings around the middle, in steps of 40 pixels across and
        // 30 pixels up. Ring r keeps only the points on its edge, so ring 1 has 8 points. The
        // farthest ring, 7, reaches 280 by 210 pixels.
        var middle = new Vector2(UnityEngine.Screen.width / 2f, UnityEngine.Screen.height / 2f);
        for (int ring = 0; ring < 8; ring++)
            for (int dx = -ring; dx <= ring; dx++)
                for (int dy = -ring; dy <= ring; dy++)
                {
                    if (Math.Max(Math.Abs(dx), Math.Abs(dy)) != ring)
                        continue;
                    var p = middle + new Vector2(dx * 40, dy * 30);
                    // The start, the midpoint and the end of the move must all be free, since
                    // Swipe touches all three.
                    if (Free(p) && Free(p + by * 0.5f) && Free(p + by))
                        return p;
                }
        // If no point in eight rings is free, the middle is used anyway.
        return middle;
    }

    static bool Free(Vector2 p)
    {
        var view = Camera.main;
        if (view == null)
            return true;
        var ray = view.ScreenPointToRay(p);
        RaycastHit hit;
        // A point is blocked by any Touchable anywhere along the ray, or by a touch-layer collider
        // within 10 units. Without a camera, every point counts as free.
        return !Physics.RaycastAll(ray).Any(h => h.collider.GetComponent<Touchable>() != null)
               && !Physics.Raycast(ray, out hit, 10, 1 << LevelScene.TouchLayer);
    }

    static T Find<T>() where T : Component
    {
        // The first active object carrying T, in the order of Engine.SceneObjects.
        return Engine.SceneObjects.Where(g => g.activeInHierarchy).Select(g => g.GetComponent<T>()).FirstOrDefault(c => c != null);
    }

    // What a player would see now.
    public string Screen()
    {
        var text = new StringBuilder();
        var view = Camera.main;
        text.AppendLine("scene: " + Engine.LoadedSceneName);
        if (Engine.LoadedSceneName == "menu")
        {
            // A menu panel counts as shown when its Background child renders.
            var shown = Engine.SceneObjects.Where(g => g.GetComponent<MenuElement>() != null && g.transform.FindChild("Background").renderer.isVisible);
            text.AppendLine("panel: " + string.Join(", ", shown.Select(g => g.name)));
        }
        else
            Level(text);
        // Texts are grouped into rows by rounding their screen y to bands of 12 pixels, with the
        // top row first and texts left to right within a row. For example, y 300 and 305 round to
        // 25 and 25, so they share a row.
        var texts = Engine.SceneObjects.Select(g => g.GetComponent<TextMesh>())
            .Where(t => t != null && t.text.Length > 0 && t.renderer.isVisible)
            .Select(t => new { t.text, at = view.WorldToScreenPoint(t.transform.position) })
            .GroupBy(t => Math.Round(t.at.y / 12)).OrderByDescending(row => row.Key);
        text.AppendLine("texts:");
        foreach (var row in texts)
            text.AppendLine("  " + string.Join(" | ", row.OrderBy(t => t.at.x).Select(t => t.text.Replace("\n", " / "))));
        // A button is any active object with an enabled collider that has a Touchable or lies on
        // the touch layer, and whose place is on the screen.
        var buttons = Engine.SceneObjects.Where(g => g.activeInHierarchy && g.collider != null && g.collider.enabled
                && (g.GetComponent<Touchable>() != null || g.layer == LevelScene.TouchLayer) && Place(g.name) != null).Select(g => g.name).ToList();
        if (buttons.Count > 0)
            text.AppendLine("buttons: " + string.Join(", ", buttons));
        // A label is listed when its rectangle overlaps the screen in both directions.
        var labels = Engine.Labels.Where(l => l.Key.x < UnityEngine.Screen.width && l.Key.x + l.Key.width > 0 && l.Key.y < UnityEngine.Screen.height && l.Key.y + l.Key.height > 0).ToList();
        if (labels.Count > 0)
            text.AppendLine("labels: " + string.Join(", ", labels.Select(l => string.Format(CultureInfo.InvariantCulture, "\"{0}\" at {1:F0},{2:F0}", l.Value, l.Key.x, l.Key.y))));
        var marks = Marks.Where(m => m && m.renderer.isVisible).Select(m => m.transform.parent.name + "/" + m.name + Under(m)).ToList();
        if (marks.Count > 0)
            text.AppendLine("marks: " + string.Join(", ", marks));
        foreach (var m in Materials.Where(m => m && m.renderer.isVisible))
            text.AppendLine(m.name + ": " + m.renderer.sharedMaterial.name);
        // The fill is printed as a rounded percent, so 0.333 shows as 33%.
        foreach (var m in Meters.Where(m => m.Bar && m.Bar.renderer.isVisible))
            text.AppendLine(m.Bar.name + ": " + Math.Round(m.Fill() * 100) + "%");
        return text.ToString();
    }

    // The button under a mark, when there is one.
    static string Under(GameObject mark)
    {
        var view = Camera.main;
        // A ray through the mark's screen point reports the first Touchable it hits.
        var ray = view.ScreenPointToRay(view.WorldToScreenPoint(mark.renderer.bounds.center));
        var under = Physics.RaycastAll(ray).Select(h => h.collider.GetComponent<Touchable>()).FirstOrDefault(t => t != null);
        return under == null ? string.Empty : " (on " + under.name + ")";
    }

    /// <summary>
    /// The tags of the objects that the ahead line reports.
    /// </summary>
    static readonly string[] Seen = { "Coin", "Life", "BonusLevel", "DoublePoints", "CollectAll", "Obstacle" };

    void Level(StringBuilder text)
    {
        var move = Find<PlayerMove>();
        if (move == null)
            return;
        var robot = move.transform.position;
        // The first state that holds wins, in this order: hit, bonus level, in the air, rolling,
        // running.
        string state = move.IsDead ? "hit" : GameManager.IsBonusLevel ? "flying in the bonus level" : move.isJumping ? "in the air" : move.isRolling ? "rolling" : "running";
        text.AppendLine(string.Format(CultureInfo.InvariantCulture, "robot: lane {0}, height {1:F2}, speed {2:F1}, {3}",
            (int)Math.Round(robot.x / Assets.LaneWidth), robot.y, move.speed, state));
        var manager = Find<CharacterManager>();
        if (manager != null && manager.chosenCharacter != null)
        {
            var clips = manager.chosenCharacter.GetComponent<Animation>().Cast<AnimationState>().Where(a => a.enabled).Select(a => a.name);
            // Only the tools and effects that are active or playing are named.
            var tools = new[] { manager.JetPackTool, manager.MotorTool }.Where(t => t.gameObject.activeInHierarchy).Select(t => t.name);
            var effects = manager.GetComponentsInChildren<ParticleSystem>().Where(p => p.isPlaying).Select(p => p.name)
                .Concat(new[] { manager.TrailLeft, manager.TrailRigt, manager.Ufo, manager.SpaceUfo }.Where(t => t.activeInHierarchy).Select(t => t.name));
            text.AppendLine("clip: " + string.Join(", ", clips) + "; tool: " + string.Join(", ", tools) + "; effects: " + string.Join(", ", effects));
        }
        var hud = Find<Hud>();
        if (hud != null)
            text.AppendLine("hearts: " + hud.transform.Cast<Transform>().Count(t => t.GetComponent<Collectable>() != null));
        // Objects from 0.5 behind to 30 ahead of the robot, sorted by distance and grouped by kind
        // and lane. Obstacles go by their name without "(Clone)", everything else by its tag. For
        // example, two coins in lane 0 show as "Coin lane 0 at 2.0 3.5".
        var ahead = Engine.SceneObjects
            .Where(g => Seen.Contains(g.tag) && g.activeInHierarchy && g.collider != null && g.collider.enabled)
            .Select(g => new { g, z = g.transform.position.z - robot.z })
            .Where(a => a.z > -0.5f && a.z < 30).OrderBy(a => a.z)
            .GroupBy(a => string.Format(CultureInfo.InvariantCulture, "{0} lane {1}", a.g.tag == "Obstacle" ? a.g.name.Replace("(Clone)", "") : a.g.tag,
                (int)Math.Round(a.g.transform.position.x / Assets.LaneWidth)))
            .Select(g => g.Key + " at " + string.Join(" ", g.Select(a => a.z.ToString("F1", CultureInfo.InvariantCulture))));
        text.AppendLine("ahead: " + string.Join("; ", ahead));
        if (PauseMenu.IsPause)
            text.AppendLine("paused");
        // The HUD counts as hidden when its score mesh does not render.
        if (hud != null && !hud.ScoreMesh.renderer.enabled)
            text.AppendLine("HUD hidden");
        var fade = Find<CameraFade>();
        if (fade != null)
            text.AppendLine(string.Format(CultureInfo.InvariantCulture, "fade: {0:F2}", fade.Alpha));
    }
}
