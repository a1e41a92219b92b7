/*
 * Handles the sign-in token kept in preferences. Reset wipes the stored connection settings and
 * token, then returns to the login page; RefreshToken renews the sign-in and stores the new ID
 * token.
 */
using renvaZa.Scanner.MobileApp.Services;
using renvaZa.Infrastructure;

namespace renvaZa.Scanner.MobileApp.Utilities;

public class TokenUtility : ITokenUtility
{
    private readonly INullablePreferencesService _preferencesService;
    private readonly IAuthenticationService _authenticationService;
    private readonly INavigationUtility _navigationUtility;

    public TokenUtility(INullablePreferencesService preferencesService, IAuthenticationService authenticationService, INavigationUtility navigationUtility)
    {
        _preferencesService = preferencesService.NotNull(nameof(preferencesService));
        _authenticationService = authenticationService.NotNull(nameof(authenticationService));
        _navigationUtility = navigationUtility.NotNull(nameof(navigationUtility));
    }

    public async Task Reset()
    {
        _preferencesService.ApiUrl = null;
        _preferencesService.FirebaseApiKey = null;
        _preferencesService.FirebaseAuthDomain = null;
        // The values are cleared before navigating, so they are already gone when the login page
        // appears.
        await _preferencesService.SetIdToken(null);

        await _navigationUtility.GoToLoginView();
    }

    public async Task<string?> RefreshToken()
    {
        var signInResult = await _authenticationService.RefreshSignIn();
        // If RefreshSignIn throws, the stored token is left unchanged; otherwise the token
        // returned is the same one just stored.
        await _preferencesService.SetIdToken(signInResult.UserCredential.User.Credential.IdToken);
        return signInResult.UserCredential.User.Credential.IdToken;
    }
}
