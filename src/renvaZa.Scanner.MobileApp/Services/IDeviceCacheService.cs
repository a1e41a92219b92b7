/*
 * Holds one SignInResult in a property callers can read and replace.
 */
using renvaZa.Scanner.MobileApp.Model;

namespace renvaZa.Scanner.MobileApp.Services
{
    public interface IDeviceCacheService
    {
        SignInResult SignInResult { get; set; }
    }
}
