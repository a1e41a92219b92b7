/*
 * Declares three async vibration patterns: error, warning and success.
 */
using System.Threading.Tasks;

namespace renvaZa.Scanner.MobileApp.Utilities
{
    public interface IVibrationUtility
    {
        Task VibrateError();
        Task VibrateWarning();
        Task VibrateSuccess();
    }
}
