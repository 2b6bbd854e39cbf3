// Stand-in for Unity Gaming Services Cloud Save: the signed-in player's data kept in ugs/cloudsave/<playerId>.json.
using System.Collections.Generic;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using Unity.Services.Authentication;
using Unity.Services.CloudSave.Internal;
using Unity.Services.CloudSave.Models;
using Unity.Services.Core;

namespace Unity.Services.CloudSave
{
    public interface ICloudSaveService
    {
        IDataService Data { get; }
    }

    /// <summary>A Cloud Save failure (here: no player signed in).</summary>
    public class CloudSaveException : RequestFailedException
    {
        public CloudSaveException(int errorCode, string message) : base(errorCode, message) { }
    }

    public static class CloudSaveService
    {
        static readonly LocalCloudSave _instance = new LocalCloudSave();
        public static ICloudSaveService Instance => _instance;
    }

    sealed class LocalCloudSave : ICloudSaveService, IDataService, IPlayerDataService
    {
        const int NotSignedIn = 7001;
        public IDataService Data => this;
        public IPlayerDataService Player => this;

        static string FileOf(string playerId) => "cloudsave/" + playerId + ".json";

        /// <summary>Stores each value as JSON under its key (other keys are kept); answers key → write lock.</summary>
        public Task<Dictionary<string, string>> SaveAsync(IDictionary<string, object> data)
        {
            var player = AuthenticationService.SignedInPlayerId;
            if (player == null) return Task.FromException<Dictionary<string, string>>(new CloudSaveException(NotSignedIn, "The player is not signed in."));
            var stored = LocalStore.Read<JObject>(FileOf(player)) ?? new JObject();
            var locks = new Dictionary<string, string>();
            // This stub checks neither keys nor value sizes. Unity Cloud Save rejects keys outside
            // its allowed characters and length.
            foreach (var pair in data)
            {
                stored[pair.Key] = pair.Value == null ? JValue.CreateNull() : JToken.FromObject(pair.Value);
                locks[pair.Key] = System.Guid.NewGuid().ToString("N");
            }
            LocalStore.Write(FileOf(player), stored);
            return Task.FromResult(locks);
        }

        /// <summary>The stored items among the keys (all items when keys is null); missing keys are absent.</summary>
        public Task<Dictionary<string, Item>> LoadAsync(ISet<string> keys)
        {
            var player = AuthenticationService.SignedInPlayerId;
            if (player == null) return Task.FromException<Dictionary<string, Item>>(new CloudSaveException(NotSignedIn, "The player is not signed in."));
            var stored = LocalStore.Read<JObject>(FileOf(player)) ?? new JObject();
            var result = new Dictionary<string, Item>();
            foreach (var prop in stored.Properties())
                if (keys == null || keys.Contains(prop.Name)) result[prop.Name] = new Item(prop.Name, new JsonValue(prop.Value));
            return Task.FromResult(result);
        }
    }

    sealed class JsonValue : IDeserializable
    {
        readonly JToken _token;
        internal JsonValue(JToken token) { _token = token; }
        public T GetAs<T>() => _token.ToObject<T>();
    }
}

namespace Unity.Services.CloudSave.Internal
{
    public interface IDataService
    {
        IPlayerDataService Player { get; }
    }

    public interface IPlayerDataService
    {
        Task<Dictionary<string, string>> SaveAsync(IDictionary<string, object> data);
        Task<Dictionary<string, Item>> LoadAsync(ISet<string> keys);
    }

    /// <summary>A stored value, read back as a given type.</summary>
    public interface IDeserializable
    {
        T GetAs<T>();
    }
}

namespace Unity.Services.CloudSave.Models
{
    public class Item
    {
        public Item(string key, IDeserializable value) { Key = key; Value = value; }
        public string Key { get; }
        public IDeserializable Value { get; }
    }
}
