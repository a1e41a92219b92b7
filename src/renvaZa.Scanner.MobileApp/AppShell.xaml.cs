/*
 * Loads the shell's layout, then registers six string routes so that navigating by name, such as
 * "scan" or "preferences", opens the matching view type.
 */
using renvaZa.Scanner.MobileApp.Views;

namespace renvaZa.Scanner.MobileApp;

public partial class AppShell : Shell
{
    public AppShell()
    {
        InitializeComponent();

        // Each string is the name Shell navigation must use to reach its view.
        Routing.RegisterRoute("preferences", typeof(PreferencesView));
        Routing.RegisterRoute("eventSortingAndFilter", typeof(EventsSortingAndFiltersView));
        Routing.RegisterRoute("scan", typeof(ScanView));
        Routing.RegisterRoute("scan-list", typeof(ScanListView));
        Routing.RegisterRoute("sections", typeof(SectionsView));
        Routing.RegisterRoute("customer-informations", typeof(CustomerInformationsView));
    }
}
