// One run of the game as the host joins it, in its own load context so that the game's statics start
// fresh, with its own PlayerPrefs file. Commands are the host's typed commands.
using System;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Runtime.Loader;
using System.Text.RegularExpressions;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    sealed class Run : IDisposable
    {
        static readonly string Folder = Path.GetDirectoryName(typeof(Run).Assembly.Location);
        readonly Context context = new Context();
        readonly StringWriter output = new StringWriter();
        readonly dynamic session;
        public readonly string Prefs;

        // A new player, or one who played before with the given PlayerPrefs file.
        public Run(string prefs = null)
        {
            Prefs = prefs ?? Path.Combine(Path.GetTempPath(), "prefs-" + Guid.NewGuid().ToString("N") + ".json");
            Environment.SetEnvironmentVariable("PLAYERPREFS_FILE", Prefs);
            session = Activator.CreateInstance(Load("Host").GetType("Session"), output, false);
            session.Start();
        }

        Assembly Load(string name)
        {
            return context.LoadFromAssemblyName(new AssemblyName(name));
        }

        // What the commands printed.
        public string Do(params string[] commands)
        {
            output.GetStringBuilder().Clear();
            foreach (var command in commands)
                session.Do(command);
            return output.ToString();
        }

        public string Screen { get { return (string)session.Screen(); } }

        // What the game printed since the last commands.
        public string Printed { get { return output.ToString(); } }

        public bool TapAt(string name, float dx, float dy)
        {
            return session.TapAt(name, dx, dy);
        }

        public Type Type(string name)
        {
            return Load("Game").GetType(name) ?? Load("Stubs").GetType(name) ?? Load("Stubs").GetType("UnityEngine." + name);
        }

        // A static of the game or a stand-in, whatever its access.
        public object Static(string type, string member)
        {
            var flags = BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.FlattenHierarchy;
            var t = Type(type);
            var field = t.GetField(member, flags);
            return field != null ? field.GetValue(null) : t.GetProperty(member, flags).GetValue(null);
        }

        public void SetStatic(string type, string member, object value)
        {
            Type(type).GetField(member, BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic).SetValue(null, value);
        }

        public object Call(string type, string method, params object[] args)
        {
            return Type(type).GetMethod(method, BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic).Invoke(null, args);
        }

        // A value of one of the game's or the engine's types.
        public dynamic New(string type, params object[] args)
        {
            var t = Type(type);
            return t.IsEnum ? Enum.Parse(t, (string)args[0]) : Activator.CreateInstance(t, args);
        }

        // The scene's single object of that type.
        public dynamic Instance(string type)
        {
            return Static(type, "Instance");
        }

        // Batteries for the player, saved through the game's own code.
        public void Earn(int coins)
        {
            Type("UserData").GetProperty("Coins").SetValue(null, coins);
            Call("UserData", "Save");
        }

        // A named player: without a name the menu starts the player's data afresh.
        public void Named()
        {
            SetStatic("UserData", "playerName", "Ada");
            Call("UserData", "Save");
        }

        // Starts a level with the first robot from the menu's robot panel, with a fixed track.
        public void Play(int level)
        {
            SetStatic("WorldManager", "Random", new Random(7));
            Do("tap RobotsButton", "wait 1", "tap Play" + level, "wait 3");
        }

        // Lays the track from here on out of one kind of piece, with no power-ups or towers, through
        // the world's own debug switches.
        public dynamic Track(int piece)
        {
            dynamic world = Instance("WorldManager");
            world.Debug_IsDefaultPrefabEnabled = true;
            world.Debug_DefaultPrefabNum = piece;
            world.PowerUpManager.Probability = 0f;
            world.PowerUpManager.IsTowerSpawn = false;
            world.Debug_ResetMap = true;
            Do("wait 0.1");
            return world;
        }

        public int Lane { get { return int.Parse(Regex.Match(Screen, "robot: lane (-?\\d+)").Groups[1].Value); } }

        // Moves the robot into the lane of the nearest thing of that kind ahead, as a player reading
        // the screen would, and tells how far ahead it was.
        public float Steer(string thing)
        {
            var seen = Regex.Match(Screen, "ahead: .*?" + thing + " lane (-?\\d+) at ([\\d.]+)");
            for (int wait = 0; wait < 25 && !seen.Success; wait++)
                seen = Regex.Match(Do("wait 0.2", "screen"), "ahead: .*?" + thing + " lane (-?\\d+) at ([\\d.]+)");
            Xunit.Assert.True(seen.Success, thing + " is not ahead:\n" + Screen);
            int lane = int.Parse(seen.Groups[1].Value);
            for (int now = Lane; now != lane; now += Math.Sign(lane - now))
                Do(lane > now ? "swipe right" : "swipe left", "wait 0.3");
            return float.Parse(seen.Groups[2].Value, CultureInfo.InvariantCulture);
        }

        public void Dispose()
        {
            File.Delete(Prefs);
        }

        sealed class Context : AssemblyLoadContext
        {
            protected override Assembly Load(AssemblyName name)
            {
                if (name.Name != "Host" && name.Name != "Game" && name.Name != "Stubs")
                    return null;
                return LoadFromAssemblyPath(Path.Combine(Folder, name.Name + ".dll"));
            }
        }
    }
}
