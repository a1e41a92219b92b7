/*
 * Declares paired listen and unlisten calls for show scan summaries and activities, each taking an
 * array of show ids.
 */
using System.Threading.Tasks;

namespace renvaZa.Scanner.MobileApp.Services
{
    public interface IRealtimeService
    {
        Task ListenToShowScanSummary(string[] showIds);
        Task UnlistenToShowScanSummary(string[] showIds);
        Task ListenToShowScanActivities(string[] showIds);
        Task UnlistenToShowScanActivities(string[] showIds);
    }
}
