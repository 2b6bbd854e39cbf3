// Test helper: starts the app as the player does (stand-in server, fresh data folder, scene 0), runs input-script lines
// and keeps what the app printed.
using System;
using System.IO;
using System.Linq;
using Player;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
    /// <summary>
    /// Tests must run one at a time: the data path and proxy come from process-wide environment
    /// variables, and Console.Out is swapped per instance.
    /// </summary>
    public sealed class TestApp : IDisposable
    {
        static readonly object ServerLock = new object();
        static bool _serverStarted;
        readonly StringWriter _out = new StringWriter();
        readonly TextWriter _console = Console.Out;

        public string DataPath { get; }
        public string Output => _out.ToString();

        /// <summary>Starts the app on a new data folder, or on the given one (a second start of the same install), as the given
        /// edition (the player's --edition).</summary>
        public TestApp(string dataPath = null, string scene = null, bool boot = true, string edition = null)
        {
            lock (ServerLock)
            {
                // The stub server starts once per process; the lock keeps two constructors from
                // both starting it.
                if (!_serverStarted) { Host.StartServerIfNeeded(); _serverStarted = true; }
            }
            DataPath = dataPath ?? Path.Combine(Path.GetTempPath(), "homedesign-tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(DataPath);
            // The app reads its data folder from this variable, so it must be set before Boot.
            Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", DataPath);
            // Synchronized so output written from several threads does not interleave inside the
            // StringWriter.
            Console.SetOut(TextWriter.Synchronized(_out));
            // With boot false the app is left unstarted.
            if (boot) Host.Boot(scene, edition);
        }

        public static string ServerUrl => Environment.GetEnvironmentVariable("UNITY_WEB_PROXY");

        /// <summary>Runs input-script lines.</summary>
        public TestApp Run(params string[] lines) { InputScript.Run(lines); return this; }

        /// <summary>Runs frames until the condition holds; fails the test on timeout.</summary>
        public void WaitFor(Func<bool> condition, double seconds = 15, string what = null)
            => Assert.True(Engine.RunUntil(condition, seconds), $"timed out waiting for {what ?? "condition"}\n--- output ---\n{Tail()}");

        public GameObject Find(string path) => InputScript.Find(path);
        /// <summary>The component on the object, without adding one (GetComponent on a placeholder would add it).</summary>
        public T Get<T>(string path) where T : Component => Find(path)?.GetComponents<T>().FirstOrDefault();
        /// <summary>
        /// All controllers are components on App/ControllerContainer.
        /// </summary>
        public T Controller<T>() where T : Component => Get<T>("App/ControllerContainer");

        public string Tail(int lines = 60) => string.Join("\n", Output.Split('\n').TakeLast(lines));

        public void Dispose()
        {
            // The data folder is left on disk; only the engine and console are reset.
            Engine.Reset();
            Console.SetOut(_console);
        }
    }
}
