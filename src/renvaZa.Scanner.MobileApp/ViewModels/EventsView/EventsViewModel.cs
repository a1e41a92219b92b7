/*
 * Backs the events list page: it loads events filtered and sorted by the stored preferences, turns
 * each one into an item view model through the factory, and handles single-tap or multi-select
 * choices. A chosen set of event ids leads to the scan view when those events share exactly one
 * section, otherwise to the section view. IsLoading and IsWorking gate both refreshing and
 * selection: PageAppearing raises both, and only the end of RefreshEvents clears IsLoading.
 * Collection and flag changes made from background work are sent to the main thread through the
 * device service.
 */
using CommunityToolkit.Mvvm.Input;
using renvaZa.Scanner.MobileApp.Factories;
using renvaZa.Scanner.MobileApp.Services;
using renvaZa.Scanner.MobileApp.Utilities;
using renvaZa.Scanner.MobileApp.Properties;
using System.Collections.ObjectModel;
using renvaZa.Scanner.MobileApp.ViewModels.EventsView;
using CommunityToolkit.Mvvm.ComponentModel;
using renvaZa.Scanner.DTO;
using renvaZa.Infrastructure;

namespace renvaZa.Scanner.MobileApp.ViewModels.EventsView {

    public partial class EventsViewModel(
        ILogService logService,
        IEventService eventService, 
        IPreferencesService preferencesService,
        ISectionService sectionService,
        IViewModelFactory viewModelFactory,
        INavigationUtility navigationUtility,
        IAlertUtility alertUtility,
        ITokenUtility tokenUtility,
        IDeviceService deviceService
        ) 
        : BaseViewModel<EventsViewModel> {
        private readonly IEventService _eventService = eventService.NotNull(nameof(eventService));
        private readonly IPreferencesService _preferencesService = preferencesService.NotNull(nameof(preferencesService));
        private readonly ISectionService _sectionService = sectionService.NotNull(nameof(sectionService));
        private readonly IViewModelFactory _viewModelFactory = viewModelFactory.NotNull(nameof(viewModelFactory));
        private readonly INavigationUtility _navigationUtility = navigationUtility.NotNull(nameof(navigationUtility));
        private readonly IAlertUtility _alertUtility = alertUtility.NotNull(nameof(alertUtility));
        private readonly ITokenUtility _tokenUtility = tokenUtility.NotNull(nameof(tokenUtility));
        private readonly ILogService _logService = logService.NotNull(nameof(logService));
        private readonly IDeviceService _deviceService = deviceService.NotNull(nameof(deviceService));

        /// <summary>
        /// In multiple mode this text also shows a count, for example the resource text followed by
        /// " (3)" when three items are selected.
        /// </summary>
        [ObservableProperty]
        private string _scanSelectionButtonText = Resources.ScanSelection;

        /// <summary>
        /// Set to false while a refresh is running and recomputed from Events when it ends.
        /// </summary>
        [ObservableProperty]
        private bool _isEmpty = true;

        [ObservableProperty]
        private ObservableCollection<EventsItemViewModel> _events = [];


        [ObservableProperty]
        private SelectionMode _selectionMode = SelectionMode.Single;

        /// <summary>
        /// Used in single mode; a non-null value here is a tap that navigates at once.
        /// </summary>
        [ObservableProperty]
        private object? _selectedItem;

        /// <summary>
        /// Used in multiple mode; the items are cast to EventsItemViewModel when scanning.
        /// </summary>
        [ObservableProperty]
        private ObservableCollection<object>? _selectedItems = [];

        /// <summary>
        /// The initial value is the one UpdateUI sets for single mode.
        /// </summary>
        [ObservableProperty]
        private string? _selectionGlyph = "\uDB84\uDE85";

        /// <summary>
        /// Mirrors SelectionMode == Multiple as a bool for bindings.
        /// </summary>
        [ObservableProperty]
        private bool _multipleSelectionMode;

        [ObservableProperty]
        private bool _isLoading;

        /// <summary>
        /// Every property change re-raises CanExecuteChanged on RefreshCommand, so the command
        /// follows IsLoading and IsWorking without per-property handlers.
        /// </summary>
        protected override void OnPropertyChanged(System.ComponentModel.PropertyChangedEventArgs e) {
            base.OnPropertyChanged(e);
            RefreshCommandsCanExecute();
        }

        [RelayCommand]
        private async Task SelectionChanged() {
            // In multiple mode a selection change only updates the counter; the scan waits for
            // ScanSelection.
            if (SelectionMode == SelectionMode.Multiple) {
                UpdateScanSelectionButtonText();
                return;
            }
            // HandleSelection and Multiselect both set SelectedItem to null, which this check
            // ignores.
            if (SelectedItem == null) return;
            await HandleSelection([(EventsItemViewModel)SelectedItem]);
        }

        [RelayCommand]
        private async Task ScanSelection() {
            if (SelectedItems!.Count == 0)
                return;
            if (SelectionMode == SelectionMode.Single)
                return;
            // Throws InvalidCastException if an item in the selection is not an
            // EventsItemViewModel.
            EventsItemViewModel[] shows = [.. SelectedItems.Cast<EventsItemViewModel>()];
            await HandleSelection(shows);
        }

        [RelayCommand]
        private void PageAppearing() {
            // Both flags are raised here, so OnEventSelected ignores taps until RefreshEvents
            // clears them in its finally block.
            IsLoading = true;
            IsWorking = true;
        }

        [RelayCommand(CanExecute = nameof(CanRefresh))]
        private async Task Refresh() => await RefreshEvents();


        [RelayCommand]
        private async Task SortingAndFilters() {
            await _navigationUtility.GoToEventSortingAndFilterView();
        }

        [RelayCommand]
        private async Task Preferences() {
            await _navigationUtility.GotoPreferences();
        }

        [RelayCommand]
        private void Multiselect() {
            // Both selections are cleared before the mode flips, so no items carry over between
            // modes.
            SelectedItem = null;
            SelectedItems!.Clear();
            if (SelectionMode == SelectionMode.Multiple) {
                SelectionMode = SelectionMode.Single;
            } else {
                SelectionMode = SelectionMode.Multiple;
            }
            UpdateUI();
        }

        private void UpdateScanSelectionButtonText() =>
            ScanSelectionButtonText = $"{Resources.ScanSelection} ({SelectedItems!.Count})";

        private void UpdateUI() {
            if (SelectionMode == SelectionMode.Multiple) {
                SelectionGlyph = "\uDB81\uDC89";
                UpdateScanSelectionButtonText();
            } else {
                SelectionGlyph = "\uDB84\uDE85";
            }
            MultipleSelectionMode = SelectionMode == SelectionMode.Multiple;
        }

        private async Task HandleSelection(EventsItemViewModel[] shows) {
            _logService.Information("Item tapped {show}", shows.Select(s => $"{s.Id} {s.Title} {s.Date}"));
            // Ids are read from the copied array because the selection is cleared next; Id is
            // assumed non-null.
            string[] showIds = [.. shows.Select(s => s.Id!)];
            SelectedItem = null;
            SelectedItems!.Clear();
            // The page goes back to single mode before navigating, so it is in that state when
            // shown again.
            SelectionMode = SelectionMode.Single;
            UpdateUI();
            await OnEventSelected(showIds);
        }

        private async Task OnEventSelected(string[] selectedEventIds) {
            selectedEventIds.NotNullOrEmpty();

            // Taps while loading or during another selection are dropped, which also stops a
            // double tap from navigating twice.
            if (IsLoading || IsWorking)
                return;

            IsWorking = true;

            try {
                VMShow[] events = await _eventService.GetByIds(selectedEventIds);
                string[] sectionIds = [.. await _sectionService.ListByEvents(selectedEventIds)];

                // Exactly one section opens the scan view with no section; any other count,
                // including zero, opens the section view so the choice is made there.
                switch (sectionIds.Count()) {
                    case 1:
                        await _navigationUtility.GoToScanView(events, null);
                        break;
                    default:
                        await _navigationUtility.GoToSectionView(events);
                        break;
                }
            } catch (KeyNotFoundException ex) {
                _logService.Error(ex, nameof(OnEventSelected));
                await _alertUtility.Display(Resources.Error, Resources.NetworkIsUnreachable, Resources.OK);
            } catch (HttpRequestException ex) {
                _logService.Error(ex, nameof(OnEventSelected));
                await _alertUtility.Display(Resources.Error, Resources.NetworkIsUnreachable, Resources.OK);
            } catch (Exception ex) {
                _logService.Error(ex, nameof(OnEventSelected));
                await _alertUtility.Display(Resources.Error, ex.Message, Resources.OK);
            } finally {
                // Runs on every path, so a failed lookup does not leave selection blocked.
                IsWorking = false;
            }
        }

        private bool CanRefresh() {
            // Refresh is allowed only when neither loading nor a selection lookup is in progress.
            return !IsLoading && !IsWorking;
        }

        private void RefreshCommandsCanExecute() {
            RefreshCommand.NotifyCanExecuteChanged();
        }

        async Task RefreshEvents() {

            _logService.Information("RefreshEvents");
            // Selections and the list are cleared on the main thread before loading, and IsEmpty
            // is set to false so an empty-state view is hidden while the list is loading.
            await _deviceService.InvokeOnMainThreadAsync(() => {
                SelectedItem = null;
                SelectedItems!.Clear();
                Events.Clear();
                IsEmpty = false;
            });

            // The service call and view model creation run on the thread pool; only collection and
            // flag updates go back to the main thread.
            await Task.Run(async () => {

                try {
                    IEnumerable<VMShow>? shows;
                    try {
                        shows = await _eventService.List(_preferencesService.FilterEventsBy, _preferencesService.SortEventsBy, _preferencesService.SortEventsDirection);
                        // Returning on a null result still runs the outer finally block, so the
                        // flags are cleared and IsEmpty becomes true.
                        if (shows == null) return;
                        _logService.Information("RefreshEvents {count}", shows.Count());
                        // Item view models are built off the UI thread, then added in one
                        // main-thread call.
                        List<EventsItemViewModel> vms = [.. shows.Select(e => _viewModelFactory.CreateEventViewModel(e))];
                        await _deviceService.InvokeOnMainThreadAsync(() => {
                            vms.ForEach(v => Events.Add(v));
                        });
                    } catch (HttpRequestException ex) {
                        _logService.Error(ex, nameof(RefreshEvents));
                        await _alertUtility.Display(Resources.Error, Resources.NetworkIsUnreachable, Resources.OK);
                    } catch (Exception ex) {
                        _logService.Error(ex, nameof(RefreshEvents));
                        await _alertUtility.Display(Resources.Error, ex.Message, Resources.OK);
                    }
                } finally {
                    // Clears both flags even after an error, re-enabling refresh and selection,
                    // and recomputes IsEmpty from what was actually added.
                    await _deviceService.InvokeOnMainThreadAsync(() => {
                        IsLoading = false;
                        IsWorking = false;
                        IsEmpty = !Events.Any();
                        UpdateUI();
                    });
                }
            });
        }
    }
}
