// Stand-in for Unity Gaming Services Authentication: username/password and anonymous sign-in kept in local JSON files.
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using Unity.Services.Core;
using UnityEngine;

namespace Unity.Services.Authentication
{
    public interface IAuthenticationService
    {
        bool IsSignedIn { get; }
        string PlayerId { get; }
        bool SessionTokenExists { get; }
        Task SignUpWithUsernamePasswordAsync(string username, string password);
        Task SignInWithUsernamePasswordAsync(string username, string password);
        Task SignInAnonymouslyAsync();
        void ProcessAuthenticationTokens(string accessToken, string sessionToken = null);
        void SignOut(bool clearCredentials = false);
        void ClearSessionToken();
    }

    /// <summary>An authentication failure (wrong password, existing username, wrong sign-in state …).</summary>
    public class AuthenticationException : RequestFailedException
    {
        public AuthenticationException(int errorCode, string message) : base(errorCode, message) { }
    }

    /// <summary>Accounts (username → password, player id) live in ugs/accounts.json, the cached session in ugs/session.json,
    /// so sign-ups and sessions survive a restart. Every call completes synchronously; failures are faulted tasks.</summary>
    public static class AuthenticationService
    {
        static readonly LocalAuthentication _instance = new LocalAuthentication();
        /// <summary>
        /// An engine reset signs the player out but leaves session.json in place, so a later
        /// SignInAnonymouslyAsync resumes the same player id.
        /// </summary>
        static AuthenticationService() { Engine.ResetHooks += () => _instance.PlayerIdOrNull = null; }
        public static IAuthenticationService Instance => _instance;
        internal static string SignedInPlayerId => _instance.PlayerIdOrNull;
    }

    sealed class LocalAuthentication : IAuthenticationService
    {
        const int InvalidState = 10000, NoSession = 10001, InvalidParameters = 10002, UsernameTaken = 10003, WrongCredentials = 10004;
        const string AccountsFile = "accounts.json", SessionFile = "session.json";

        sealed class Account { public string username; public string password; public string playerId; }
        sealed class Session { public string playerId; public string sessionToken; }

        internal string PlayerIdOrNull;
        public bool IsSignedIn => PlayerIdOrNull != null;
        public string PlayerId => PlayerIdOrNull;
        public bool SessionTokenExists => LocalStore.Read<Session>(SessionFile)?.sessionToken != null;

        public Task SignUpWithUsernamePasswordAsync(string username, string password)
        {
            if (IsSignedIn) return Fail(InvalidState, "Invalid state for this operation. The player is already signed in.");
            // Only emptiness is checked in this stub. Unity's service also rejects usernames and
            // passwords that break its length and character rules.
            if (string.IsNullOrEmpty(username) || string.IsNullOrEmpty(password)) return Fail(InvalidParameters, "Username and password are required.");
            var accounts = Accounts();
            var key = username.ToLowerInvariant();
            if (accounts.ContainsKey(key)) return Fail(UsernameTaken, "username already exists");
            var account = new Account { username = username, password = password, playerId = NewPlayerId() };
            accounts[key] = account;
            LocalStore.Write(AccountsFile, accounts);
            SignIn(account.playerId);
            return Task.CompletedTask;
        }

        public Task SignInWithUsernamePasswordAsync(string username, string password)
        {
            if (IsSignedIn) return Fail(InvalidState, "Invalid state for this operation. The player is already signed in.");
            if (string.IsNullOrEmpty(username) || string.IsNullOrEmpty(password)) return Fail(InvalidParameters, "Username and password are required.");
            if (!Accounts().TryGetValue(username.ToLowerInvariant(), out var account) || account.password != password)
                return Fail(WrongCredentials, "Invalid username or password");
            SignIn(account.playerId);
            return Task.CompletedTask;
        }

        /// <summary>Resumes the cached session's player, or makes a new anonymous player.</summary>
        public Task SignInAnonymouslyAsync()
        {
            if (IsSignedIn) return Fail(InvalidState, "Invalid state for this operation. The player is already signed in.");
            SignIn(LocalStore.Read<Session>(SessionFile)?.playerId ?? NewPlayerId());
            return Task.CompletedTask;
        }

        /// <summary>Signs in with tokens issued elsewhere: the player id is the access token's JWT "sub" claim,
        /// else one derived from the session token (or the access token); the session token is cached.</summary>
        public void ProcessAuthenticationTokens(string accessToken, string sessionToken = null)
        {
            if (string.IsNullOrEmpty(accessToken)) throw new AuthenticationException(InvalidParameters, "Invalid access token.");
            var playerId = SubjectOf(accessToken) ?? Derived(sessionToken ?? accessToken);
            PlayerIdOrNull = playerId;
            LocalStore.Write(SessionFile, new Session { playerId = playerId, sessionToken = sessionToken ?? NewToken() });
        }

        public void SignOut(bool clearCredentials = false)
        {
            PlayerIdOrNull = null;
            if (clearCredentials) LocalStore.Delete(SessionFile);
        }

        public void ClearSessionToken()
        {
            if (IsSignedIn) throw new AuthenticationException(InvalidState, "Invalid state for this operation. The player is signed in.");
            LocalStore.Delete(SessionFile);
        }

        void SignIn(string playerId)
        {
            PlayerIdOrNull = playerId;
            LocalStore.Write(SessionFile, new Session { playerId = playerId, sessionToken = NewToken() });
        }

        static Dictionary<string, Account> Accounts() => LocalStore.Read<Dictionary<string, Account>>(AccountsFile) ?? new Dictionary<string, Account>();
        static Task Fail(int code, string message) => Task.FromException(new AuthenticationException(code, message));
        static string NewToken() => Guid.NewGuid().ToString("N") + Guid.NewGuid().ToString("N");
        static string NewPlayerId() => Guid.NewGuid().ToString("N").Substring(0, 28);
        static string Derived(string token) => Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(token))).Substring(0, 28).ToLowerInvariant();

        static string SubjectOf(string jwt)
        {
            var parts = jwt.Split('.');
            if (parts.Length != 3) return null;
            try
            {
                var b64 = parts[1].Replace('-', '+').Replace('_', '/');
                b64 = b64.PadRight(b64.Length + (4 - b64.Length % 4) % 4, '=');
                var sub = JObject.Parse(Encoding.UTF8.GetString(Convert.FromBase64String(b64)))["sub"];
                return sub?.Type == JTokenType.String && ((string)sub).Length > 0 ? (string)sub : null;
            }
            catch (Exception) { return null; }
        }
    }
}
