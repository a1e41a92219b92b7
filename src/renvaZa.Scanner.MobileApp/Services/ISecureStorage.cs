using System.Threading.Tasks;

namespace renvaZa.Scanner.MobileApp.Services
{
    public interface ISecureStorage
    {
        Task Clear(string storageKeyß);
        Task<string> Get(string storageKey);
        Task Save(string storageKey, string value);
    }
}
