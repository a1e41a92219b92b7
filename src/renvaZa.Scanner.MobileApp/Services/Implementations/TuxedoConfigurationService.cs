/*
 * Loads configuration in two dependent steps. GetByPrefix fills a URL template with a prefix and
 * fetches a config document through the plain HTTP helper. GetScannerConfigurations then takes
 * that document's database URL, fetches every scanner configuration through GetAuthInQuery with a
 * URL ending in an empty auth parameter, and returns the one whose Version is "dotnetcore".
 */
using renvaZa.Infrastructure;
using renvaZa.Scanner.MobileApp.Utilities;
using renvaZa.Tuxedo.Model.Legacy;
using renvaZa.Tuxedo.Model.Legacy.Firebase;

namespace renvaZa.Scanner.MobileApp.Services
{
    public class TuxedoConfigurationService : ITuxedoConfigurationService
    {
        /// <summary>
        /// When the environment variable is set it replaces the whole template, so it must contain
        /// {0} for the prefix to appear in the request.
        /// </summary>
        private readonly string _ConfigurationUrl = Environment.GetEnvironmentVariable("RENVAZA_CONFIGURATION_URL") ?? "https://config.boxoffice.example/app/{0}.app.json";
        private readonly string _ScannerConfigurationUrl = "{0}/application/configuration/scanners/.json?auth=";
        
        private readonly IHttpUtility _httpUtility;
        private readonly ITuxedoScannerHttpUtility _tuxedoScannerHttpUtility;

        public TuxedoConfigurationService(ITuxedoScannerHttpUtility tuxedoScannerHttpUtility, IHttpUtility httpUtility)
        {
            _httpUtility = httpUtility;
            _tuxedoScannerHttpUtility = tuxedoScannerHttpUtility;
        }

        public async Task<TuxedoFirebaseConfig> GetByPrefix(string prefix)
        {
            prefix.NotNullOrWhiteSpace(nameof(prefix));
            var uri = new Uri(string.Format(_ConfigurationUrl, prefix));
            return await _httpUtility.Get<TuxedoFirebaseConfig>(uri);
        }

        public async Task<ScannerConfiguration> GetScannerConfigurations(TuxedoFirebaseConfig configuration)
        {
            // DatabaseURL fills {0}, so a database URL D gives
            // D/application/configuration/scanners/.json?auth=.
            var url = string.Format(_ScannerConfigurationUrl, configuration.DatabaseURL);
            var scanners = await _tuxedoScannerHttpUtility.GetAuthInQuery<IDictionary<string, ScannerConfiguration>>(url);

            if (scanners is null)
            { 
                throw new ApplicationException("Scanner configurations not found");
            }

            // The response is a keyed map; only its values are searched and the first match found
            // is returned.
            var result = scanners.Values.FirstOrDefault(c => c.Version == "dotnetcore");

            if (result is null)
            {
                throw new ApplicationException("Scanner configuration not found");
            }

            return result;
        }
    }
}
