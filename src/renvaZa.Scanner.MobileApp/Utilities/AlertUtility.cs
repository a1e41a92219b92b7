/*
 * Shows modal alerts on the app's current main page and returns, in the two-button form, which
 * button the user chose. Each call passes its texts through NotNullOrWhiteSpace and then runs the
 * dialog on the main thread through the injected device service, so callers on any thread can use
 * it.
 */
using renvaZa.Scanner.MobileApp.Services;
using renvaZa.Infrastructure;

namespace renvaZa.Scanner.MobileApp.Utilities {
    public class AlertUtility(IDeviceService deviceService) : IAlertUtility {
        private readonly IDeviceService _deviceService = deviceService;

        public async Task Display(string title, string message, string cancel) {
            title = title.NotNullOrWhiteSpace();
            message = message.NotNullOrWhiteSpace();
            cancel = cancel.NotNullOrWhiteSpace();
            // The dialog runs through the device service's main-thread dispatch, so background
            // work such as the events refresh inside Task.Run can raise alerts;
            // Application.Current and MainPage are dereferenced with the null-forgiving operator.
            await _deviceService.InvokeOnMainThreadAsync(async () =>
                await Application.Current!.MainPage!.DisplayAlert(title, message, cancel));
        }

        public async Task<bool> Display(string title, string message, string accept, string cancel) {
            title = title.NotNullOrWhiteSpace();
            message = message.NotNullOrWhiteSpace();
            accept = accept.NotNullOrWhiteSpace();
            cancel = cancel.NotNullOrWhiteSpace();
            // DisplayAlert with accept and cancel yields true when the accept button is pressed
            // and false for cancel, and that value is passed back to the caller.
            return await _deviceService.InvokeOnMainThreadAsync(async () =>
                await Application.Current!.MainPage!.DisplayAlert(title, message, accept, cancel));
        }

    }
}
