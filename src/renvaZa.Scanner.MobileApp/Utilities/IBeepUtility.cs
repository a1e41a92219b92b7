/*
 * Declares four parameterless async sounds, one per feedback kind.
 */
using System.Threading.Tasks;

namespace renvaZa.Scanner.MobileApp.Utilities
{
    public interface IBeepUtility
    {
        Task Restriction();
        Task Warning();
        Task Error();
        Task Info();
    }
}
