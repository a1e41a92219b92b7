/*
 * Gives haptic feedback by severity: an error vibrates for two seconds and a warning for one.
 * Every method returns at once when the device reports no vibration support.
 */
namespace renvaZa.Scanner.MobileApp.Utilities.Implementations;

using Microsoft.Maui.Devices;

#nullable disable
public class VibrationUtility : IVibrationUtility
{
    private readonly IVibration _vibration;

    public VibrationUtility(IVibration vibration)
    {
        _vibration = vibration ?? throw new ArgumentNullException(nameof(vibration));
    }
    public async Task VibrateError()
    {
        if(!_vibration.IsSupported)
        {
            return;
        }

        _vibration.Vibrate(TimeSpan.FromSeconds(2));
        // No asynchronous work happens here; awaiting the completed task only satisfies the
        // Task-returning signature.
        await Task.CompletedTask; 
    }

    public async Task VibrateWarning()
    {
        if (!_vibration.IsSupported)
        {
            return;
        }

        _vibration.Vibrate(TimeSpan.FromSeconds(1));
        await Task.CompletedTask;
    }

    public async Task VibrateSuccess()
    {
        if (!_vibration.IsSupported)
        {
            return;
        }

        await Task.CompletedTask;
    }
}
