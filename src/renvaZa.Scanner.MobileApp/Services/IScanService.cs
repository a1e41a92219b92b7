/*
 * Declares scan operations against shows and a section; every scan call returns a
 * PerformScanActivityResult, while Search pages through tickets.
 */
using renvaZa.Scanner.DTO;
using renvaZa.Scanner.DTO.Requests.Scan;
using System.Threading.Tasks;

namespace renvaZa.Scanner.MobileApp.Services
{
    public interface IScanService
    {
        /// <summary>
        /// Takes the direction as an argument, whereas PerformInActivity and PerformOutActivity fix
        /// it by name.
        /// </summary>
        Task<PerformScanActivityResult> PerformScanActivity(string[] showIds, string scanHashCode, VMScanDirection direction, string section);
        Task<PerformScanActivityResult> PerformInActivity(string[] showIds, string scanHashCode, string section, bool bypassValidity);
        Task<PerformScanActivityResult> PerformOutActivity(string[] showIds, string scanHashCode, string section);
        /// <summary>
        /// Takes a single show id rather than an array.
        /// </summary>
        Task<PerformScanActivityResult> CreateLetIn(string showId, string scanCode, string section);
        Task<VMShowScanTicket[]> Search(string[] showIds, bool onlyValid, int pageNumber, int pageSize, string searchString);
    }
}
