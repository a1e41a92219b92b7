/*
 * Declares creation methods for the view models behind the events, scan list and scan views;
 * unlike the view factory, most take the data the view model shows, such as the selected shows and
 * the section name.
 */
using renvaZa.Scanner.DTO;
using renvaZa.Scanner.DTO.Requests.Scan;
using renvaZa.Scanner.MobileApp.ViewModels.EventsView;
using renvaZa.Scanner.MobileApp.ViewModels.ScanListView;
using renvaZa.Scanner.MobileApp.ViewModels.ScanView;

namespace renvaZa.Scanner.MobileApp.Factories
{
    public interface IViewModelFactory
    {
        CurrentlyScanningViewModel CreateCurrentlyScanningViewModel(VMShow[] events, string section);
        EventsItemViewModel CreateEventViewModel(VMShow @event);
        KeyboardScanViewModel CreateKeyboardScanViewModel();
        QuantumScanViewModel CreateQuantumScanViewModel();
        ScanListItemViewModel CreateScanListItemViewModel(VMShow show, VMShowScanTicket eventTicket, string section, bool showTitleIsVisible);
        /// <summary>
        /// Takes the scanned code and the PerformScanActivityResult returned by IScanService,
        /// together with the events the scan ran against.
        /// </summary>
        ScanResultViewModel CreateScanResultViewModel(VMShow[] events, string scannedCode, PerformScanActivityResult scanActivityResult);
    }
}
