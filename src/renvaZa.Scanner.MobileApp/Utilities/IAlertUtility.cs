/*
 * Declares two alert overloads; the one with accept and cancel buttons returns a bool.
 */
using System.Threading.Tasks;

namespace renvaZa.Scanner.MobileApp.Utilities
{
    public interface IAlertUtility
    {
        Task Display(string title, string message, string cancel);
        Task<bool> Display(string title, string message, string accept, string cancel);
    }
}
