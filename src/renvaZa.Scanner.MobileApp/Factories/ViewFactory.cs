/*
 * Resolves each page view from the dependency-injection container, so a view's constructor
 * dependencies are filled in by the container. Whether a call returns a new or a shared instance
 * depends on how that view type is registered.
 */
using renvaZa.Scanner.MobileApp.Views;

namespace renvaZa.Scanner.MobileApp.Factories
{
    public class ViewFactory(IServiceProvider serviceProvider) : IViewFactory
    {
        private readonly IServiceProvider _serviceProvider = serviceProvider.NotNull(nameof(serviceProvider));

        public CameraScanView CreateCameraScanView() => Create<CameraScanView>();
        public CustomerInformationsView CreateCustomerInformationsView() => Create<CustomerInformationsView>();
        public EventsSortingAndFiltersView CreateEventsSortingAndFiltersView() => Create<EventsSortingAndFiltersView>();
        public EventsView CreateEventsView() => Create<EventsView>();
        public KeyboardScanView CreateKeyboardScanView() => Create<KeyboardScanView>();
        public LoginView CreateLoginView() => Create<LoginView>();
        public PreferencesView CreatePreferencesView() => Create<PreferencesView>();
        public QuantumScanView CreateQuantumScanView() => Create<QuantumScanView>();
        public ScanListView CreateScanListView() => Create<ScanListView>();
        public ScanView CreateScanView() => Create<ScanView>();
        public SectionsView CreateSectionsView() => Create<SectionsView>();

        /// <summary>
        /// GetRequiredService throws InvalidOperationException when the type is not registered,
        /// instead of returning null.
        /// </summary>
        private T Create<T>() where T : notnull => _serviceProvider.GetRequiredService<T>();
    }
}
