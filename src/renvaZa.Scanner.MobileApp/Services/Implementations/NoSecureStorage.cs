/*
 * Keeps key-value pairs in a dictionary owned by each instance, so values last only as long as
 * that instance and nothing reaches device storage; every method finishes synchronously and
 * returns a completed task.
 */
namespace renvaZa.Scanner.MobileApp.Services.Implementations
{
    public class NoSecureStorage : ISecureStorage
    {
        private IDictionary<string, string> _storage = new Dictionary<string, string>();

        public Task Clear(string storageKey)
        {
            // Removing a key that is absent does nothing and does not throw.
            _storage.Remove(storageKey);
            return Task.CompletedTask;
        }

        public Task<string?> Get(string storageKey)
        {
            // A missing key gives a null result rather than an exception.
            if (!_storage.TryGetValue(storageKey, out var value))
            {
                return Task.FromResult<string?>(null);
            }

            return Task.FromResult<string?>(value);
        }

        public Task Save(string storageKey, string value)
        {
            // Save overwrites an existing key, since Add alone would throw on a duplicate.
            if (_storage.ContainsKey(storageKey))
            {
                _storage[storageKey] = value;
            }
            else
            {
                _storage.Add(storageKey, value);
            }

            return Task.CompletedTask;
        }
    }
}
