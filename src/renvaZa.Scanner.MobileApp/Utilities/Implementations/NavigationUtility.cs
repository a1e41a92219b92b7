/*
 * Moves between app pages through the MAUI Shell. Routes starting with "///" replace the
 * navigation stack with a top-level page, while plain names push a page. The scan, scan-list,
 * sections and customer-informations routes hand over objects in a dictionary that the receiving
 * page reads by the same keys.
 */
using renvaZa.Scanner.DTO;
using renvaZa.Scanner.MobileApp.Factories;
using renvaZa.Scanner.MobileApp.Services;
using renvaZa.Infrastructure;
using CommunityToolkit.Mvvm.Messaging;

namespace renvaZa.Scanner.MobileApp.Utilities;

public class NavigationUtility : INavigationUtility
{
    private readonly ILogService _logService;
    private readonly IViewFactory _viewFactory;

    public NavigationUtility(IViewFactory viewFactory, ILogService logService)
    {
        _logService = logService.NotNull(nameof(logService));
        _viewFactory = viewFactory.NotNull(nameof(viewFactory));
    }

    public async Task GotoRoute(string route)
    {
        // Needs Shell.Current to be set, so it only works once the app shell is shown; the route
        // is passed on unchanged.
        await Shell.Current.GoToAsync(route);
    }

    public async Task GoToEventsView()
    {
        // The absolute route clears the pages pushed earlier, so back navigation cannot return to
        // them.
        await Shell.Current.GoToAsync("///events");
    }

    public async Task GoToLoginView()
    {
        await Shell.Current.GoToAsync("///login");
    }

    public async Task GoToEventSortingAndFilterView()
    {
        await GotoRoute("eventSortingAndFilter");
    }

    public async Task GotoPreferences()
    {
        await GotoRoute("preferences");
    }

    public async Task GoToScanView(VMShow[] events, string section)
    {
        // The array is handed over as an object, not as query text, so it is not serialised.
        var navigationParams = new Dictionary<string, object>
        {
            { "events", events },
            { "section", section }
        };

        await Shell.Current.GoToAsync("scan", navigationParams);
    }

    public async Task GoToSectionView(VMShow[] events)
    {
        await Shell.Current.GoToAsync("sections", new Dictionary<string, object>
            {
                { "events", events }
            });
    }

    public async Task GoToScanListView(VMShow[] events, string section)
    {
        var navigationParams = new Dictionary<string, object>
        {
            { "events", events },
            { "section", section }
        };

        await Shell.Current.GoToAsync("scan-list", navigationParams);
    }

    public async Task GoToCustomerInformationsView(VMShowScanTicket scan)
    {
        var navigationParams = new Dictionary<string, object>
        {
            { "scan", scan }
        };

        await Shell.Current.GoToAsync("customer-informations", navigationParams);
    }
}
