/*
 * Declares a reset and a refresh that returns a token string.
 */
using System.Threading.Tasks;

namespace renvaZa.Scanner.MobileApp.Utilities
{
    public interface ITokenUtility
    {
        Task Reset();
        Task<string> RefreshToken();
    }
}
