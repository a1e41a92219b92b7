/*
 * Declares page navigation: GotoRoute takes a raw route, while the other methods pass along the
 * selected events, section or scanned ticket that the target page needs.
 */
using renvaZa.Scanner.DTO;
using System.Threading.Tasks;

namespace renvaZa.Scanner.MobileApp.Utilities
{
    public interface INavigationUtility
    {
        Task GotoRoute(string route);
        Task GoToEventsView();
        Task GoToLoginView();
        Task GoToEventSortingAndFilterView();
        Task GotoPreferences();
        Task GoToScanView(VMShow[] events, string section);
        Task GoToSectionView(VMShow[] events);
        Task GoToScanListView(VMShow[] events, string section);
        Task GoToCustomerInformationsView(VMShowScanTicket scan);
    }
}
