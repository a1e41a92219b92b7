/*
 * Declares a two-step configuration lookup: GetByPrefix returns a TuxedoFirebaseConfig, which
 * GetScannerConfigurations then takes to fetch scanner settings.
 */
using renvaZa.Tuxedo.Model.Legacy;
using renvaZa.Tuxedo.Model.Legacy.Firebase;
using System.Threading.Tasks;

namespace renvaZa.Scanner.MobileApp.Services
{
    public interface ITuxedoConfigurationService
    {
        Task<TuxedoFirebaseConfig> GetByPrefix(string prefix);
        Task<ScannerConfiguration> GetScannerConfigurations(TuxedoFirebaseConfig configuration);
    }
}
