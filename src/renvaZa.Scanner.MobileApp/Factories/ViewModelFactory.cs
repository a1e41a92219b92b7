/*
 * Builds view models that need values known only at run time, such as events, a section, a scanned
 * code or a scan result. It pulls their services from the container and passes them positionally
 * with those values. View models that need nothing at run time are resolved straight from the
 * container instead.
 */
using renvaZa.Scanner.DTO;
using renvaZa.Scanner.DTO.Requests.Scan;
using renvaZa.Scanner.MobileApp.ViewModels.EventsView;
using renvaZa.Scanner.MobileApp.ViewModels.ScanListView;
using renvaZa.Scanner.MobileApp.ViewModels.ScanView;

namespace renvaZa.Scanner.MobileApp.Factories
{
    public class ViewModelFactory(IServiceProvider serviceProvider) : IViewModelFactory
    {
        private readonly IServiceProvider _serviceProvider = serviceProvider.NotNull(nameof(serviceProvider));

        /// <summary>
        /// The argument order must match the CurrentlyScanningViewModel constructor, because the
        /// arguments are positional.
        /// </summary>
        public CurrentlyScanningViewModel CreateCurrentlyScanningViewModel(VMShow[] events, string section) =>
            new(Get<Utilities.IAlertUtility>(), Get<Utilities.ITokenUtility>(), Get<Services.IDeviceService>(),
                Get<Services.IRealtimeService>(), Get<Services.ILogService>(), Get<CommunityToolkit.Mvvm.Messaging.IMessenger>(), events, section);

        /// <summary>
        /// Needs no services, so it is built directly from the show.
        /// </summary>
        public EventsItemViewModel CreateEventViewModel(VMShow @event) => new(@event);

        public KeyboardScanViewModel CreateKeyboardScanViewModel() => Get<KeyboardScanViewModel>();

        public QuantumScanViewModel CreateQuantumScanViewModel() => Get<QuantumScanViewModel>();

        /// <summary>
        /// The section is set through the object initializer, after the constructor has run.
        /// </summary>
        public ScanListItemViewModel CreateScanListItemViewModel(VMShow show, VMShowScanTicket eventTicket, string section, bool showTitleIsVisible) =>
            new(Get<Utilities.IAlertUtility>(), Get<Services.ILogService>(), Get<CommunityToolkit.Mvvm.Messaging.IMessenger>(),
                Get<Utilities.IResourceUtilities>(), Get<Services.IScanService>(), show, eventTicket, showTitleIsVisible)
            {
                CurrentlyScanningSection = section
            };

        /// <summary>
        /// Every service is resolved again on each call, so the result follows each service's
        /// registered lifetime.
        /// </summary>
        public ScanResultViewModel CreateScanResultViewModel(VMShow[] events, string scannedCode, PerformScanActivityResult scanActivityResult) =>
            new(Get<Utilities.IBeepUtility>(), Get<Services.IDeviceService>(), Get<Services.ILogService>(),
                Get<CommunityToolkit.Mvvm.Messaging.IMessenger>(), Get<Services.IPreferencesService>(), Get<Utilities.IResourceUtilities>(),
                Get<Utilities.IVibrationUtility>(), scanActivityResult, scannedCode, events);

        /// <summary>
        /// Throws InvalidOperationException when a service is not registered.
        /// </summary>
        private T Get<T>() where T : notnull => _serviceProvider.GetRequiredService<T>();
    }
}
