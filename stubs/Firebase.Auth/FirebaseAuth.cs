// Stand-in for FirebaseAuthentication.net (Firebase.Auth): the members renvaZa Scanner calls, and no more. It signs in by
// email and password against the server named by FirebaseAuthConfig.AuthDomain (stubs/TuxedoServer; "http://" is assumed
// when AuthDomain carries no scheme), with Firebase's REST calls: identitytoolkit accounts:signInWithPassword for sign-in,
// securetoken token (refresh_token grant) for a fresh id token. A refusal from the server is a FirebaseAuthHttpException.
using System.Net.Http.Json;
using System.Text.Json;
using System.Text.Json.Nodes;
using Firebase.Auth.Providers;

namespace Firebase.Auth
{
    public class FirebaseAuthConfig
    {
        public string ApiKey { get; set; } = "";
        public string AuthDomain { get; set; } = "";
        /// <summary>
        /// This stub never reads Providers, so email sign-in works even with no EmailProvider
        /// listed. The library signs in through the providers configured here.
        /// </summary>
        public FirebaseAuthProvider[] Providers { get; set; } = [];
        public HttpClient? HttpClient { get; set; }

        internal HttpClient Http => HttpClient ??= new HttpClient();

        internal string Url(string path)
        {
            var root = AuthDomain.Contains("://") ? AuthDomain : "http://" + AuthDomain;
            return $"{root.TrimEnd('/')}/{path}?key={Uri.EscapeDataString(ApiKey)}";
        }

        /// <summary>Posts a JSON body; the answer's JSON, or FirebaseAuthHttpException with Firebase's error message.</summary>
        internal async Task<JsonObject> PostAsync(string path, object body)
        {
            using var response = await Http.PostAsJsonAsync(Url(path), body);
            var text = await response.Content.ReadAsStringAsync();
            JsonObject? json = null;
            try { json = JsonNode.Parse(text) as JsonObject; } catch (JsonException) { }
            if (!response.IsSuccessStatusCode || json is null)
            {
                var message = json?["error"]?["message"]?.GetValue<string>() ?? $"{(int)response.StatusCode} {response.ReasonPhrase}";
                throw new FirebaseAuthHttpException(message);
            }
            return json;
        }
    }

    public class FirebaseAuthClient(FirebaseAuthConfig config)
    {
        public async Task<UserCredential> SignInWithEmailAndPasswordAsync(string email, string password)
        {
            var answer = await config.PostAsync("identitytoolkit/v1/accounts:signInWithPassword",
                new { email, password, returnSecureToken = true });
            var credential = new FirebaseCredential();
            credential.Update((string?)answer["idToken"], (string?)answer["refreshToken"], (string?)answer["expiresIn"]);
            return new UserCredential(new User(config, (string?)answer["localId"] ?? "", credential));
        }
    }

    public class UserCredential(User user)
    {
        public User User { get; } = user;
    }

    public class User
    {
        private readonly FirebaseAuthConfig _config;

        internal User(FirebaseAuthConfig config, string uid, FirebaseCredential credential)
        {
            _config = config;
            Uid = uid;
            Credential = credential;
        }

        public string Uid { get; }
        public FirebaseCredential Credential { get; }

        /// <summary>The id token; a fresh one from the server when forced or when the current one has expired.</summary>
        public async Task<string> GetIdTokenAsync(bool forceRefresh = false)
        {
            if (forceRefresh || DateTime.UtcNow >= Credential.Expires)
            {
                var answer = await _config.PostAsync("securetoken/v1/token",
                    new { grant_type = "refresh_token", refresh_token = Credential.RefreshToken });
                Credential.Update((string?)answer["id_token"], (string?)answer["refresh_token"], (string?)answer["expires_in"]);
            }
            return Credential.IdToken;
        }
    }

    public class FirebaseCredential
    {
        public string IdToken { get; private set; } = "";
        internal string RefreshToken { get; private set; } = "";
        internal DateTime Expires { get; private set; }

        internal void Update(string? idToken, string? refreshToken, string? expiresIn)
        {
            IdToken = idToken ?? "";
            RefreshToken = refreshToken ?? RefreshToken;
            Expires = DateTime.UtcNow.AddSeconds(int.TryParse(expiresIn, out var s) ? s : 3600);
        }
    }

    public class FirebaseAuthHttpException(string message) : Exception(message)
    {
    }
}

namespace Firebase.Auth.Providers
{
    public abstract class FirebaseAuthProvider
    {
    }

    public class EmailProvider : FirebaseAuthProvider
    {
    }
}
