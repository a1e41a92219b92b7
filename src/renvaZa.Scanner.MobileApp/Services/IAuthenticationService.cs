/*
 * Declares sign-in operations that each return a SignInResult, which UpdateClaims takes back;
 * RefreshSignIn needs no credentials.
 */
using renvaZa.Scanner.MobileApp.Model;
using System.Threading.Tasks;

namespace renvaZa.Scanner.MobileApp.Services
{
    public interface IAuthenticationService
    {
        Task<SignInResult> SignIn(string username, string password);
        Task<SignInResult> RefreshSignIn();
        Task<SignInResult> SignInToFirebase(string username, string password);
        Task UpdateClaims(SignInResult signInResult);
    }
}
