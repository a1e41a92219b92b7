/*
 * Extends the base preferences with nullable connection, Firebase and account strings plus an ID
 * token reader; its members match IPreferencesService one for one.
 */
using System.Threading.Tasks;

namespace renvaZa.Scanner.MobileApp.Services
{
    public interface INullablePreferencesService : IBasePreferencesService
    {
        string? ApiUrl { get; set; }
        string? FirebaseApiKey { get; set; }
        string? FirebaseAuthDomain { get; set; }
        string? FirebaseDatabaseUrl { get; set; }
        string? ScannerName { get; set; }
        string? UrlPrefix { get; set; }
        string? Username { get; set; }

        Task<string> GetIdToken();
    }
}
