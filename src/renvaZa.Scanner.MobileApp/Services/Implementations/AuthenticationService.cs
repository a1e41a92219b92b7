/*
 * Signs a user in with a username and password through Firebase email authentication. It then
 * exchanges the Firebase ID token at the API login endpoint for the token the app uses afterwards.
 * Both steps write the current SignInResult into the shared device cache and its ID token into
 * preferences, so the second step overwrites the Firebase token whenever the exchange returns a
 * response. RefreshSignIn repeats the exchange from the cached credential, using a newly forced
 * Firebase token.
 */
namespace renvaZa.Scanner.MobileApp.Services;

using Firebase.Auth;
using Firebase.Auth.Providers;
using renvaZa.Scanner.DTO.Requests.JwtAccount;
using renvaZa.Scanner.MobileApp.Model;
using renvaZa.Scanner.MobileApp.Utilities;
using System.Net;
using System.Net.Http;

public class AuthenticationService(
    IPreferencesService preferencesService, 
    IHttpUtility httpUtility, 
    IHttpClientFactory httpClientFactory, 
    IDeviceCacheService deviceCacheService) : IAuthenticationService
{
    /// <summary>
    /// Appended to usernames that contain no '@' so they can be used as Firebase email addresses.
    /// </summary>
    private const string EMAIL_SUFFIX = "@users.example";
    /// <summary>
    /// Relative path, resolved against the ApiUrl preference in TuxedoScannerSignIn.
    /// </summary>
    private const string LOGIN_URL = "v2/JwtAccount/login";

    private readonly IPreferencesService _preferencesService = preferencesService.NotNull();
    private readonly IHttpUtility _httpUtility = httpUtility.NotNull();
    private readonly IDeviceCacheService _deviceCacheService = deviceCacheService.NotNull();
    private readonly IHttpClientFactory _httpClientFactory = httpClientFactory.NotNull();

    /// <summary>
    /// Returns the cache contents rather than the Firebase result, so the caller gets the exchanged
    /// token when the exchange succeeded and the Firebase token otherwise.
    /// </summary>
    public async Task<SignInResult?> SignIn(string username, string password)
    {
        username.NotNullOrWhiteSpace();
        password.NotNullOrWhiteSpace();

        var signInResult = await SignInToFirebase(username, password);

        await UpdateClaims(signInResult);
        return _deviceCacheService.SignInResult;
    }

    public async Task<SignInResult?> RefreshSignIn()
    {
        // Without a prior sign-in there is no credential to refresh, so the failure carries an
        // Unauthorized status, as an HTTP rejection would.
        if(_deviceCacheService.SignInResult is null)
        {
            throw new HttpRequestException(HttpStatusCode.Unauthorized.ToString(), null, HttpStatusCode.Unauthorized);
        }

        // Passing true forces Firebase to issue a new ID token instead of returning a cached one.
        var idToken = await _deviceCacheService.SignInResult.UserCredential.User.GetIdTokenAsync(true);
        var signInResult = new SignInResult(_deviceCacheService.SignInResult.UserCredential.User.Uid,
                idToken,
                _deviceCacheService.SignInResult.UserCredential);

        await UpdateClaims(signInResult);
        return _deviceCacheService.SignInResult;
    }

    public async Task<SignInResult?> SignInToFirebase(string username, string password)
    {
        username.NotNullOrWhiteSpace();
        password.NotNullOrWhiteSpace();

        var userCredential = await FirebaseSignIn(username, password);

        var idUser = userCredential.User.Uid;
        var firebaseToken = userCredential.User.Credential.IdToken;

        _deviceCacheService.SignInResult = new SignInResult
            (idUser, firebaseToken, userCredential);

        await _preferencesService.SetIdToken(_deviceCacheService.SignInResult.IdToken);

        return _deviceCacheService.SignInResult;
    }

    public async Task UpdateClaims(SignInResult signInResult)
    {
        var signInTuxedoResult = await TuxedoScannerSignIn(signInResult.IdToken);
        // A null response leaves the cache and preferences unchanged; when called from
        // RefreshSignIn, this means the newly forced Firebase token is not stored either.
        if (signInTuxedoResult == null)
        {
            return;
        }

        _deviceCacheService.SignInResult = new SignInResult(signInResult.IdUser,
                                                            signInTuxedoResult.IdToken,
                                                            signInResult.UserCredential);
        await _preferencesService.SetIdToken(_deviceCacheService.SignInResult.IdToken);
    }

    private string UsernameToEmail(string username)
    {
        username.NotNullOrWhiteSpace();
        var cleanUserName = username.ToLowerInvariant();
        if (cleanUserName.Contains('@'))
        {
            return cleanUserName;
        }

        return $"{cleanUserName}{EMAIL_SUFFIX}";
    }

    private async Task<UserCredential> FirebaseSignIn(string username, string password)
    {
        username.NotNullOrWhiteSpace();
        password.NotNullOrWhiteSpace();

        var apiKey = _preferencesService.FirebaseApiKey;
        var authDomain = _preferencesService.FirebaseAuthDomain;

        // A new client is built on every sign-in from the current preference values, with
        // email/password as the only provider.
        var client = new FirebaseAuthClient(new FirebaseAuthConfig
        {
            ApiKey = apiKey,
            AuthDomain = authDomain,
            Providers = new FirebaseAuthProvider[] { new EmailProvider() },
            HttpClient = _httpClientFactory.CreateClient()
        });

        var email = UsernameToEmail(username);
        return await client.SignInWithEmailAndPasswordAsync(email, password);
    }

    private async Task<LoginResponse?> TuxedoScannerSignIn(string idToken)
    {
        idToken.NotNullOrWhiteSpace();
        var uri = new Uri(new Uri(_preferencesService.ApiUrl), LOGIN_URL);
        return await _httpUtility.Get<LoginResponse>(uri, idToken);
    }
}
