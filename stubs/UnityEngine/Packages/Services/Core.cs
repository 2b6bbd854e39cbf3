// Stand-in for Unity Gaming Services Core: UnityServices initialization, InitializationOptions, environments, RequestFailedException.
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Newtonsoft.Json;
using UnityEngine;

namespace Unity.Services.Core
{
    public enum ServicesInitializationState { Uninitialized = 0, Initializing = 1, Initialized = 2 }

    public class InitializationOptions
    {
        internal readonly Dictionary<string, object> Values = new Dictionary<string, object>();
    }

    /// <summary>Initialization completes at once (no network); the state lasts until Engine.Reset.</summary>
    public static class UnityServices
    {
        static UnityServices() { Engine.ResetHooks += () => { State = ServicesInitializationState.Uninitialized; EnvironmentName = null; }; }

        public static ServicesInitializationState State { get; private set; }
        internal static string EnvironmentName { get; private set; }

        public static Task InitializeAsync(InitializationOptions options)
        {
            EnvironmentName = options != null && options.Values.TryGetValue("com.unity.services.core.environment-name", out var env) ? env as string : "production";
            // State jumps straight from Uninitialized to Initialized in this stub, unlike Unity,
            // where it reads Initializing while the call runs.
            State = ServicesInitializationState.Initialized;
            return Task.CompletedTask;
        }
    }

    /// <summary>A failed service request; ErrorCode tells which failure.</summary>
    public class RequestFailedException : Exception
    {
        public RequestFailedException(int errorCode, string message) : this(errorCode, message, null) { }
        public RequestFailedException(int errorCode, string message, Exception innerException) : base(message, innerException) { ErrorCode = errorCode; }
        public int ErrorCode { get; }
    }

    /// <summary>The services' local state: JSON files under persistentDataPath/ugs (accounts, session, cloud save).</summary>
    internal static class LocalStore
    {
        static string PathOf(string relative) => Path.Combine(Application.persistentDataPath, "ugs", relative);

        internal static T Read<T>(string relative) where T : class
        {
            var path = PathOf(relative);
            return File.Exists(path) ? JsonConvert.DeserializeObject<T>(File.ReadAllText(path)) : null;
        }

        internal static void Write(string relative, object value)
        {
            var path = PathOf(relative);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, JsonConvert.SerializeObject(value, Formatting.Indented));
        }

        internal static void Delete(string relative)
        {
            var path = PathOf(relative);
            if (File.Exists(path)) File.Delete(path);
        }
    }
}

namespace Unity.Services.Core.Environments
{
    public static class EnvironmentsOptionsExtensions
    {
        public static InitializationOptions SetEnvironmentName(this InitializationOptions self, string environmentName)
        {
            self.Values["com.unity.services.core.environment-name"] = environmentName;
            return self;
        }
    }
}
