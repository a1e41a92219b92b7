/*
 * Declares one parameterless creation method per page, from the camera, keyboard and Quantum scan
 * views to login, preferences, events and sections, so callers get each view from the factory
 * rather than constructing it.
 */
using renvaZa.Scanner.MobileApp.Views;

namespace renvaZa.Scanner.MobileApp.Factories
{
    public interface IViewFactory
    {
        CameraScanView CreateCameraScanView();
        CustomerInformationsView CreateCustomerInformationsView();
        EventsSortingAndFiltersView CreateEventsSortingAndFiltersView();
        EventsView CreateEventsView();
        KeyboardScanView CreateKeyboardScanView();
        LoginView CreateLoginView();
        PreferencesView CreatePreferencesView();
        QuantumScanView CreateQuantumScanView();
        ScanListView CreateScanListView();
        ScanView CreateScanView();
        SectionsView CreateSectionsView();
    }
}
