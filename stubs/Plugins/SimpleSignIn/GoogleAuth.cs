// Stand-in for Simple Sign-In with Google (Assets.SimpleSignIn.Google.Scripts): a plain sign-in service answering with one fixed Google user.
using System;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace Assets.SimpleSignIn.Google.Scripts
{
    /// <summary>The app's sign-in settings (a Resources asset upstream); the client id goes into the id token's audience.</summary>
    public class GoogleAuthSettings
    {
        public string ClientId = "stand-in-client.apps.googleusercontent.com";
    }

    /// <summary>The Google user's profile.</summary>
    [Serializable]
    public class UserInfo
    {
        public string sub;
        public string email;
        public string name;
    }

    /// <summary>The tokens Google hands back.</summary>
    [Serializable]
    public class TokenResponse
    {
        public string IdToken;
        public string AccessToken;
    }

    /// <summary>The signed-in state kept after a sign-in with caching.</summary>
    public class SavedAuth
    {
        public TokenResponse TokenResponse;
        public UserInfo UserInfo;
        public DateTime Expiration;
    }

    /// <summary>
    /// Signs in with Google. The stand-in is the sign-in service: SignIn answers on the next frame with success and
    /// the fixed user (sub "google-stub-user", google.user@example.com, "Google User"), and an id token that is a
    /// real but unsigned JWT (alg "none") carrying those claims, iss https://accounts.google.com, aud = ClientId,
    /// iat now and exp one hour ahead. SavedAuth holds the last sign-in; with caching, a saved one that has not
    /// expired is reused instead of signing in anew.
    /// </summary>
    public class GoogleAuth
    {
        public const string StubSubject = "google-stub-user";
        public const string StubEmail = "google.user@example.com";
        public const string StubName = "Google User";
        const string Issuer = "https://accounts.google.com";

        static SavedAuth _saved;
        static GoogleAuth() => Engine.ResetHooks += () => _saved = null;

        readonly GoogleAuthSettings _settings;

        public GoogleAuth(GoogleAuthSettings settings = null)
        {
            _settings = settings ?? new GoogleAuthSettings();
        }

        public string ClientId => _settings.ClientId;

        /// <summary>The state of the last sign-in (kept for the process), or null.</summary>
        public SavedAuth SavedAuth => _saved;

        /// <summary>Signs in; the answer comes on the next frame (the browser round trip).</summary>
        public void SignIn(Action<bool, string, UserInfo> onDone, bool caching = true)
        {
            var auth = caching && _saved != null && _saved.Expiration > DateTime.UtcNow ? _saved : NewAuth();
            _saved = auth;
            Engine.RunNextFrame(() => onDone?.Invoke(true, null, auth.UserInfo));
        }

        /// <summary>Resumes a sign-in that was interrupted by an app restart; none ever is here, so it returns false and calls nothing.</summary>
        public bool TryResume(Action<bool, string, UserInfo> onSignIn, Action<bool, string, TokenResponse> onGetTokenResponse = null) => false;

        SavedAuth NewAuth()
        {
            var user = new UserInfo { sub = StubSubject, email = StubEmail, name = StubName };
            var now = DateTimeOffset.UtcNow;
            var expires = now.AddHours(1);
            var payload = new JObject
            {
                ["iss"] = Issuer,
                ["aud"] = ClientId,
                ["sub"] = user.sub,
                ["email"] = user.email,
                ["email_verified"] = true,
                ["name"] = user.name,
                ["iat"] = now.ToUnixTimeSeconds(),
                ["exp"] = expires.ToUnixTimeSeconds()
            };
            var header = new JObject { ["alg"] = "none", ["typ"] = "JWT" };
            string idToken = JWT.Base64UrlEncode(header.ToString(Formatting.None)) + "." + JWT.Base64UrlEncode(payload.ToString(Formatting.None)) + ".";
            var access = "stub-access-" + Guid.NewGuid().ToString("N");
            return new SavedAuth
            {
                TokenResponse = new TokenResponse { IdToken = idToken, AccessToken = access },
                UserInfo = user,
                Expiration = expires.UtcDateTime
            };
        }
    }

    /// <summary>A JSON Web Token split into its parts; header and payload are base64url-decoded for real.</summary>
    public class JWT
    {
        public string Encoded { get; }
        public string Header { get; }
        public string Payload { get; }
        public string Signature { get; }

        public JWT(string encoded)
        {
            Encoded = encoded ?? throw new ArgumentNullException(nameof(encoded));
            var parts = encoded.Split('.');
            if (parts.Length != 3) throw new FormatException("A JWT has three dot-separated parts.");
            Header = Base64UrlDecode(parts[0]);
            Payload = Base64UrlDecode(parts[1]);
            Signature = parts[2];
        }

        /// <summary>
        /// Checks the token: the audience must be the client id and it must not have expired; the signature must
        /// be one that can be verified. The stand-in's tokens are unsigned (alg "none"), so they are reported
        /// invalid with that reason. Answers at once.
        /// </summary>
        public void ValidateSignature(string clientId, Action<bool, string> callback)
        {
            string error = null;
            try
            {
                var header = JObject.Parse(Header);
                var payload = JObject.Parse(Payload);
                if ((string)payload["aud"] != clientId) error = "The token's audience is not this client.";
                else if (payload["exp"] == null || DateTimeOffset.FromUnixTimeSeconds((long)payload["exp"]) <= DateTimeOffset.UtcNow) error = "The token has expired.";
                else if ((string)header["alg"] == "none" || string.IsNullOrEmpty(Signature)) error = "The token is unsigned, so its signature cannot be validated.";
                else error = "No signing keys are available to validate the signature.";
            }
            catch (Exception ex) { error = "The token cannot be read: " + ex.Message; }
            callback?.Invoke(error == null, error);
        }

        internal static string Base64UrlEncode(string text) =>
            Convert.ToBase64String(Encoding.UTF8.GetBytes(text)).TrimEnd('=').Replace('+', '-').Replace('/', '_');

        static string Base64UrlDecode(string part)
        {
            var s = part.Replace('-', '+').Replace('_', '/');
            switch (s.Length % 4) { case 2: s += "=="; break; case 3: s += "="; break; }
            return Encoding.UTF8.GetString(Convert.FromBase64String(s));
        }
    }
}
