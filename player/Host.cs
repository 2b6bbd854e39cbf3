// The host's start-up: stand-in server, data folder, engine reset and the first scene (shared by the player and the tests).
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Linq;
using Microsoft.AspNetCore.Builder;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Player
{
    public static class Host
    {
        static WebApplication _server;

        /// <summary>Starts the stand-in server on a free local port and points UNITY_WEB_PROXY at it, unless a proxy is already set;
        /// says whether it started one.</summary>
        public static bool StartServerIfNeeded()
        {
            if (!string.IsNullOrEmpty(Environment.GetEnvironmentVariable("UNITY_WEB_PROXY"))) return false;
            _server = StubServer.Start("http://127.0.0.1:0");
            Environment.SetEnvironmentVariable("UNITY_WEB_PROXY", _server.Urls.First());
            return true;
        }

        public static void StopServer()
        {
            if (_server == null) return;
            System.Threading.SynchronizationContext.SetSynchronizationContext(null);
            _server.StopAsync().GetAwaiter().GetResult();
            Environment.SetEnvironmentVariable("UNITY_WEB_PROXY", null);
            _server = null;
        }

        /// <summary>A fresh start of the app: clears the engine and builds the first scene (scene 0, or the named tool scene) of
        /// the given edition (the scene's VersionSelect setting; Normal when none is given).</summary>
        public static void Boot(string scene = null, string edition = null)
        {
            SceneTable.Edition = edition == null ? VersionSelect.VersionEnum.Normal : Enum.Parse<VersionSelect.VersionEnum>(edition, true);
            Engine.Reset();
            ResetProjectStatics();
            Input.ResetDevice();
            DevicePicker.Clear();
            Application.ResetPaths();
            SceneTable.Install();
            int index = scene == null ? 0 : SceneTable.IndexOf(scene);
            SceneManager.SetFirstScene(index, SceneManager.BuildScenes[index]);
            SceneTable.Build(index, SceneManager.BuildScenes[index]);
            Engine.Step();
        }

        static List<(FieldInfo field, object value)> _firstStatics;
        /// <summary>A new process starts the project's static fields (singletons, counters) afresh: the first boot records
        /// their starting values (those that are plain values or null) and later boots in the same process put them back.</summary>
        static void ResetProjectStatics()
        {
            if (_firstStatics == null)
            {
                _firstStatics = typeof(MainController).Assembly.GetTypes().Where(t => !t.ContainsGenericParameters)
                    .SelectMany(t => t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    .Where(f => !f.IsLiteral && !f.IsInitOnly)
                    .Select(f => (f, f.GetValue(null)))
                    .Where(x => x.Item2 == null || x.Item2 is string || x.Item2.GetType().IsValueType).ToList();
                return;
            }
            foreach (var (field, value) in _firstStatics) field.SetValue(null, value);
        }
    }
}
