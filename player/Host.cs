// The host's start-up: stand-in server, data folder, engine reset and the first scene (shared by the player and the tests).
using System;
using System.Linq;
using Microsoft.AspNetCore.Builder;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Player
{
    public static class Host
    {
        static WebApplication _server;

        /// <summary>Starts the stand-in server on a free local port and points UNITY_WEB_PROXY at it, unless a proxy is already set.</summary>
        public static void StartServerIfNeeded()
        {
            if (!string.IsNullOrEmpty(Environment.GetEnvironmentVariable("UNITY_WEB_PROXY"))) return;
            _server = StubServer.Start("http://127.0.0.1:0");
            Environment.SetEnvironmentVariable("UNITY_WEB_PROXY", _server.Urls.First());
        }

        public static void StopServer()
        {
            if (_server == null) return;
            System.Threading.SynchronizationContext.SetSynchronizationContext(null);
            _server.StopAsync().GetAwaiter().GetResult();
            Environment.SetEnvironmentVariable("UNITY_WEB_PROXY", null);
            _server = null;
        }

        /// <summary>A fresh start of the app: clears the engine and builds the first scene (scene 0, or the named tool scene).</summary>
        public static void Boot(string scene = null)
        {
            Engine.Reset();
            Input.ResetDevice();
            DevicePicker.Clear();
            Application.ResetPaths();
            SceneTable.Install();
            int index = scene == null ? 0 : SceneTable.IndexOf(scene);
            SceneManager.SetFirstScene(index, SceneManager.BuildScenes[index]);
            SceneTable.Build(index, SceneManager.BuildScenes[index]);
            Engine.Step();
        }
    }
}
