/*
 * Declares async string storage keyed by name, with save, read and clear per key.
 */
using System.Threading.Tasks;

namespace renvaZa.Scanner.MobileApp.Services
{
    public interface ISecureStorage
    {
        Task Clear(string storageKey);
        Task<string> Get(string storageKey);
        Task Save(string storageKey, string value);
    }
}
