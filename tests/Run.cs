// One run of the game as the host joins it, in its own load context so that the game's statics start
// fresh, with its own PlayerPrefs file. Commands are the host's typed commands.
using System;
using System.IO;
using System.Reflection;
using System.Runtime.Loader;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    sealed class Run : IDisposable
    {
        static readonly string Folder = Path.GetDirectoryName(typeof(Run).Assembly.Location);
        readonly Context context = new Context();
        readonly StringWriter output = new StringWriter();
        readonly dynamic session;
        public readonly string Prefs = Path.Combine(Path.GetTempPath(), "prefs-" + Guid.NewGuid().ToString("N") + ".json");

        public Run()
        {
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
