/*
 * Holds the current sign-in result in memory only; it starts null, which
 * AuthenticationService.RefreshSignIn treats as not signed in.
 */
namespace renvaZa.Scanner.MobileApp.Services;

using renvaZa.Scanner.MobileApp.Model;

public class DeviceCacheService : IDeviceCacheService
{
    private SignInResult? _signInResult;
    public SignInResult? SignInResult
    {
        get => _signInResult;
        set => _signInResult = value;
    }
}
