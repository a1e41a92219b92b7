/*
 * Declares settings shared by both preferences interfaces: event filter and sort choices, scan
 * method, barcode formats and autonomous mode; password and ID token go through async methods.
 */
using renvaZa.Scanner.DTO.Requests.Show;
using renvaZa.Scanner.MobileApp.Model;
using System.Threading.Tasks;

namespace renvaZa.Scanner.MobileApp.Services
{
    public interface IBasePreferencesService
    {
        bool AutonomousModeEnabled { get; set; }
        bool SavePassword { get; set; }
        ShowSearchRequestFilter FilterEventsBy { get; set; }
        ShowSearchRequestOrderField SortEventsBy { get; set; }
        int AutonomousModeTimer { get; set; }
        ScanMethod ScanMethod { get; set; }
        ShowSearchRequestOrderDirection SortEventsDirection { get; set; }
        string[] SupportedBarCodes { get; set; }

        Task SetPassword(string password);
        Task<string> GetPassword();
        /// <summary>
        /// Only the ID token setter is here; both derived interfaces add GetIdToken.
        /// </summary>
        Task SetIdToken(string token);
    }
}
