/*
 * Implements the storage interface by passing each call straight to the platform SecureStorage
 * API, with Clear removing synchronously and returning an already-completed task.
 */
namespace renvaZa.Scanner.MobileApp.Services.Implementations
{
    public class DefaultSecureStorage : ISecureStorage
    {
        public Task Clear(string storageKey)
        {
            SecureStorage.Remove(storageKey);
            return Task.CompletedTask;
        }

        public async Task<string?> Get(string storageKey)
        {
            return await SecureStorage.GetAsync(storageKey);
        }

        public Task Save(string storageKey, string value)
        {
            return SecureStorage.SetAsync(storageKey, value);
        }
    }
}
