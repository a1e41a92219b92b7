/*
 * Looks up one user record by id under the database URL stored in preferences, via GetAuthInQuery,
 * and throws instead of returning null when nothing comes back.
 */
using renvaZa.Infrastructure;
using renvaZa.Scanner.MobileApp.Utilities;
using renvaZa.Tuxedo.Model.Legacy.Firebase;

namespace renvaZa.Scanner.MobileApp.Services
{
    public class UserService : IUserService
    {
        private readonly IPreferencesService _preferencesService;
        private readonly ITuxedoScannerHttpUtility _httpUtility;
        private readonly string _UserUrl = "{0}/application/configuration/users/{1}.json?auth=";

        public UserService(IPreferencesService preferencesService, ITuxedoScannerHttpUtility httpUtility)
        {
            _preferencesService = preferencesService.NotNull(nameof(preferencesService));
            _httpUtility = httpUtility.NotNull(nameof(httpUtility));
        }

        public async Task<User> GetById(string id)
        {
            id.NotNullOrWhiteSpace(nameof(id));

            var databaseUrl = _preferencesService.FirebaseDatabaseUrl;

            // With database URL D and id 42 the request is
            // D/application/configuration/users/42.json?auth=; string.Format inserts the id
            // unescaped.
            var url = string.Format(_UserUrl, databaseUrl, id);

            var result = await _httpUtility.GetAuthInQuery<User>(url);

            if (result is null)
            {
                // The exception message is the parameter name "id", not the id value.
                throw new KeyNotFoundException(nameof(id));
            }

            return result;
        }
    }
}
