/*
 * Groups a user id, token and Firebase.Auth UserCredential, each passed through an ArgumentUtility
 * check in the constructor.
 */
using Firebase.Auth;
using renvaZa.Infrastructure;

namespace renvaZa.Scanner.MobileApp.Model
{
    public class SignInResult
    {
        public SignInResult(string idUser, string idToken, UserCredential userCredential)
        {
            IdUser = ArgumentUtility.NotNullOrWhiteSpace(idUser, nameof(idUser));
            IdToken = ArgumentUtility.NotNullOrWhiteSpace(idToken, nameof(idToken));
            UserCredential = ArgumentUtility.NotNull<UserCredential>(userCredential, nameof(userCredential));
        }

        /// <summary>
        /// Setters are private, and no member here changes them after construction.
        /// </summary>
        public string IdUser { get; private set; }

        public string IdToken { get; private set; }

        public UserCredential UserCredential { get; private set; }
    }
}
