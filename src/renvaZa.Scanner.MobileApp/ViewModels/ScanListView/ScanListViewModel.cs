/*
 * Shows the scanned tickets of the chosen shows as a paged, searchable list. While the page is
 * visible, it receives live ticket updates. The events and section come from navigation query
 * attributes, which must be applied before the page appears. Appearing registers for messages,
 * listens to realtime activity and runs a first search. Disappearing undoes the first two steps.
 * Pages load one after another, and an update replaces only a row that is already loaded.
 */
using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using renvaZa.Infrastructure;
using renvaZa.Scanner.DTO;
using renvaZa.Scanner.MobileApp.Factories;
using renvaZa.Scanner.MobileApp.Properties;
using renvaZa.Scanner.MobileApp.Services;
using renvaZa.Scanner.MobileApp.Utilities;

namespace renvaZa.Scanner.MobileApp.ViewModels.ScanListView;

public partial class ScanListViewModel : BaseViewModel<ScanListViewModel>, IQueryAttributable
{
    /// <summary>
    /// A page shorter than this is taken to be the last one.
    /// </summary>
    private const int PageSize = 20;

    private readonly IAlertUtility _alertUtility;
    private readonly IDeviceService _deviceService;
    private readonly ILogService _logService;
    private readonly IMessenger _messenger;
    private readonly INavigationUtility _navigationUtility;
    private readonly IRealtimeService _realtimeService;
    private readonly IScanService _scanService;
    private readonly IViewModelFactory _viewModelFactory;

    private VMShow[] _events = [];
    /// <summary>
    /// Duplicate show ids are removed, so the search and listener calls get each show once.
    /// </summary>
    private string[] _showIds = [];
    private string? _section;
    private int _pageNumber;
    private bool _isLastPage;

    [ObservableProperty]
    private string? _searchText;

    [ObservableProperty]
    private ObservableCollection<ScanListItemViewModel> _list = [];

    [ObservableProperty]
    private int _remainingItemsThreshold = 5;

    [ObservableProperty]
    private ScanListItemViewModel? _selectedItem;

    [ObservableProperty]
    private bool _isEmpty;

    public ScanListViewModel(IAlertUtility alertUtility, IDeviceService deviceService, ILogService logService, IMessenger messenger,
        INavigationUtility navigationUtility, IRealtimeService realtimeService, IScanService scanService, IViewModelFactory viewModelFactory)
    {
        _alertUtility = alertUtility.NotNull(nameof(alertUtility));
        _deviceService = deviceService.NotNull(nameof(deviceService));
        _logService = logService.NotNull(nameof(logService));
        _messenger = messenger.NotNull(nameof(messenger));
        _navigationUtility = navigationUtility.NotNull(nameof(navigationUtility));
        _realtimeService = realtimeService.NotNull(nameof(realtimeService));
        _scanService = scanService.NotNull(nameof(scanService));
        _viewModelFactory = viewModelFactory.NotNull(nameof(viewModelFactory));
    }

    public void ApplyQueryAttributes(IDictionary<string, object> query)
    {
        // Throws when the key is missing or the value is not a VMShow array.
        _events = (VMShow[])query["events"];
        _showIds = _events.Select(e => e.Id).Distinct().ToArray();
        _section = query["section"] as string;
    }

    [RelayCommand]
    private async Task PageAppearing()
    {
        // The page registers for messages before listening starts, so updates pushed once
        // listening begins are not missed.
        _messenger.Register<VMShowScan>(this, OnScanReceived);
        await _realtimeService.ListenToShowScanActivities(_showIds);
        await Search();
    }

    [RelayCommand]
    private async Task PageDisappearing()
    {
        _messenger.Unregister<VMShowScan>(this);
        await _realtimeService.UnlistenToShowScanActivities(_showIds);
    }

    [RelayCommand]
    private async Task Search()
    {
        // Resets the paging state and clears the list, so a new search text starts again from page
        // 0.
        _pageNumber = 0;
        _isLastPage = false;
        List.Clear();

        await LoadNextPage();
    }

    [RelayCommand]
    private async Task IncrementalLoad()
    {
        // IsWorking stops overlapping loads when the list asks for more again during a load.
        // _isLastPage stops requests after a short page.
        if (IsWorking || _isLastPage)
        {
            return;
        }

        await LoadNextPage();
    }

    [RelayCommand]
    private async Task Select()
    {
        // Also returns when the selection has been cleared, as happens below.
        if (SelectedItem == null)
        {
            return;
        }

        // The ticket is read before the selection is cleared, and clearing lets the same row be
        // chosen again.
        var ticket = SelectedItem.VMShowScanTicket;
        SelectedItem = null;

        await _navigationUtility.GoToCustomerInformationsView(ticket);
    }

    private async Task LoadNextPage()
    {
        IsWorking = true;

        try
        {
            var tickets = await _scanService.Search(_showIds, false, _pageNumber, PageSize, SearchText);
            _logService.Information("ScanList page {page}: {count}", _pageNumber, tickets.Length);

            // Only a successful call reaches this point, so after a failure the next load asks for
            // the same page again.
            _pageNumber++;
            // For example, 45 results come back as pages 0, 1 and 2 with 20, 20 and 5 items, and
            // the 5 marks the last page. With exactly 40 results, an empty page 2 ends the paging.
            _isLastPage = tickets.Length < PageSize;

            // The list is bound to the UI, so its changes are made on the main thread.
            await _deviceService.InvokeOnMainThreadAsync(() =>
            {
                foreach (var ticket in tickets)
                {
                    List.Add(CreateItem(ticket));
                }
            });
        }
        catch (HttpRequestException ex)
        {
            // A network failure shows a fixed message, while other errors show the exception's own
            // message.
            _logService.Error(ex, nameof(LoadNextPage));
            await _alertUtility.Display(Resources.Error, Resources.NetworkIsUnreachable, Resources.OK);
        }
        catch (Exception ex)
        {
            _logService.Error(ex, nameof(LoadNextPage));
            await _alertUtility.Display(Resources.Error, ex.Message, Resources.OK);
        }
        finally
        {
            // This runs even after a failure, so the empty state reflects whatever was loaded and
            // incremental loading is unblocked.
            IsEmpty = List.Count == 0;
            IsWorking = false;
        }
    }

    /// <summary>
    /// The ticket's ShowID must be one of the events, or First throws. Show titles are shown only
    /// when the list covers more than one distinct show.
    /// </summary>
    private ScanListItemViewModel CreateItem(VMShowScanTicket ticket) =>
        _viewModelFactory.CreateScanListItemViewModel(_events.First(e => e.Id == ticket.ShowID), ticket, _section!, _showIds.Length > 1);

    private void OnScanReceived(object recipient, VMShowScan scan)
    {
        // Only ticket scans are handled here, and other VMShowScan kinds are ignored.
        if (scan is not VMShowScanTicket ticket)
        {
            return;
        }

        _deviceService.InvokeOnMainThread(() =>
        {
            // A ticket that is not among the loaded rows is ignored.
            var item = List.FirstOrDefault(i => i.VMShowScanTicket.Id == ticket.Id);
            if (item != null)
            {
                // The row is replaced with a new view model so that the list shows the updated
                // ticket.
                List[List.IndexOf(item)] = CreateItem(ticket);
            }
        });
    }
}
