/*
 * Each property returns its own name as a fixed key string.
 */
namespace renvaZa.Scanner.MobileApp.Model
{
    public static class SecureStorageKeys
    {
        public static string IdToken => "IdToken";

        public static string Password => "Password";
    }
}
