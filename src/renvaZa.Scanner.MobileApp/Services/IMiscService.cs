/*
 * Declares a single log upload that takes the device name.
 */
using System.Threading.Tasks;

namespace renvaZa.Scanner.MobileApp.Services
{
    public interface IMiscService
    {
        Task UploadLogs(string deviceName);
    }
}
