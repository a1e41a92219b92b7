/*
 * Shows live ticket-scanning progress for the selected shows, optionally narrowed to one section.
 * The constructor fills the name, date and capacity labels from the show array. It then subscribes
 * to lifecycle and scan-summary messages on the messenger and starts listening on the realtime
 * service for the distinct show ids. Each accepted summary replaces the stored one for its show,
 * totals are recomputed across all stored summaries, and the results are pushed to bound
 * properties on the main thread. Dispose unsubscribes from messages and stops listening for the
 * same ids.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using renvaZa.Infrastructure;
using renvaZa.Scanner.DTO;
using renvaZa.Scanner.MobileApp.Utilities;
using renvaZa.Scanner.MobileApp.Model.Messaging;
using System.Globalization;
using renvaZa.Scanner.MobileApp.Services;
using System.Net.Http.Json;

namespace renvaZa.Scanner.MobileApp.ViewModels.ScanView
{
    public partial class CurrentlyScanningViewModel : BaseViewModel<CurrentlyScanningViewModel>, IDisposable
    {
        private readonly IAlertUtility _alertUtility;
        private readonly ILogService _logService;
        private readonly IDeviceService _deviceService;
        private readonly IMessenger _messenger;
        private readonly ITokenUtility _tokenUtility;
        private IRealtimeService _realtimeService;

        /// <summary>
        /// The selected shows; they are read once to build the labels and the id list.
        /// </summary>
        private VMShow[] _shows;
        /// <summary>
        /// Distinct show ids, used to filter incoming summaries and to start and stop listening.
        /// </summary>
        private string[] _showIds;

        [ObservableProperty]
        private string _currentlyScanningShowName;
        [ObservableProperty]
        private string _currentlyScanningEventDate;
        [ObservableProperty]
        private string _currentlyScanningSection;
        [ObservableProperty]
        private string _currentlyScanningVenueCapacity;
        [ObservableProperty]
        private bool _isCurrentlyScanningASection;
        [ObservableProperty]
        private int _ticketsSoldCount;
        [ObservableProperty]
        private int _ticketsScannedCount;
        [ObservableProperty]
        private int _ticketsSoldInSectionCount;
        [ObservableProperty]
        private int _ticketsScannedInSectionCount;

        /// <summary>
        /// Passes a null section, so IsCurrentlyScanningASection ends up false and the section
        /// counts stay at zero.
        /// </summary>
        public CurrentlyScanningViewModel(IAlertUtility alertUtility, ITokenUtility tokenUtility, IDeviceService deviceService,
            IRealtimeService realtimeService, ILogService logService, IMessenger messenger, VMShow[] events)
            : this(alertUtility, tokenUtility, deviceService, realtimeService, logService, messenger, events, null)
        {
        }

        public CurrentlyScanningViewModel(IAlertUtility alertUtility, ITokenUtility tokenUtility, IDeviceService deviceService,
            IRealtimeService realtimeService, ILogService logService, IMessenger messenger, VMShow[] shows, string? currentlyScanningSection)
        {
            _alertUtility = alertUtility.NotNull();
            _deviceService = deviceService.NotNull();
            _realtimeService = realtimeService.NotNull();
            _shows = shows.NotNull();
            _logService = logService.NotNull();
            _messenger = messenger.NotNull();
            _tokenUtility = tokenUtility.NotNull();
            // Duplicates are dropped, so two shows sharing one id give a single id.
            _showIds = _shows.Select(x => x.Id).Distinct().ToArray();

            _messenger.Register<LifecycleEvent>(this, OnLifecycleEvent);
            _messenger.Register<VMShowScanSummary>(this, OnSummaryReceived);

            // This must be set before RefreshCurrentlyScanningUI, which derives
            // IsCurrentlyScanningASection from it.
            CurrentlyScanningSection = currentlyScanningSection;

            RefreshCurrentlyScanningUI();

            // The returned task is not awaited, so the constructor returns before the connection
            // completes.
            StartReceivingSummary();
        }

        /// <summary>
        /// Reacts only to Resumed. Exceptions are caught here and shown as alerts, because an async
        /// void handler has no caller to receive them.
        /// </summary>
        private async void OnLifecycleEvent(object recipient, LifecycleEvent message)
        {
            _logService.Information("CurrentlyScanningViewModel lifecycle {cycle}", message.Cycle);

            if (message == LifecycleEvent.Resumed)
            {
                try
                {
                    // The token is refreshed before listening again. An HttpRequestException from
                    // either call shows the network-unreachable alert, and any other exception
                    // shows its own message.
                    await _tokenUtility.RefreshToken();

                    await StartReceivingSummary();
                }
                catch (HttpRequestException httpReqEx)
                {
                    _logService.Error(httpReqEx, nameof(OnLifecycleEvent));
                    await _alertUtility.Display(Properties.Resources.Error, Properties.Resources.NetworkIsUnreachable, Properties.Resources.OK);
                }
                catch (Exception ex)
                {
                    _logService.Error(ex, nameof(OnLifecycleEvent));
                    await _alertUtility.Display(Properties.Resources.Error, ex.Message, Properties.Resources.OK);
                }
            }
        }

        private void RefreshCurrentlyScanningUI()
        {
            var events = _shows.Select(e => e.Name).Distinct().ToArray();
            // A single distinct name is shown as-is; two or more names give the "multiple shows"
            // text. The date below follows the same rule.
            var currentlyScanningEventName = events.Length == 1 ? events[0] : Properties.Resources.MultipleShowsScanning;

            var eventDates = _shows.Select(e => e.Date).Distinct().ToArray();
            var currentlyScanningEventDate = eventDates.Length == 1 ? eventDates[0].ToLocalTime().ToString(Properties.Resources.FullDateTimeFormat, CultureInfo.CurrentCulture) : Properties.Resources.MultipleShowsScanning;
            // For example, capacities 500 and 800 give the Capacity text with 500 followed by " -
            // 800". Equal capacities show one number.
            var currentlyScanningVenueMinCapacity = _shows.Min(e => e.Capacity);
            var currentlyScanningVenueMaxCapacity = _shows.Max(e => e.Capacity);

            // Bound properties are assigned on the main thread. The values are computed beforehand
            // on the calling thread.
            _deviceService.InvokeOnMainThread(() =>
            {
                CurrentlyScanningShowName = currentlyScanningEventName;
                CurrentlyScanningEventDate = currentlyScanningEventDate;
                IsCurrentlyScanningASection = !string.IsNullOrWhiteSpace(CurrentlyScanningSection);
                CurrentlyScanningVenueCapacity = string.Format(Properties.Resources.Capacity, currentlyScanningVenueMinCapacity);
                if (currentlyScanningVenueMinCapacity != currentlyScanningVenueMaxCapacity)
                {
                    CurrentlyScanningVenueCapacity += $" - {currentlyScanningVenueMaxCapacity}";
                }
            });
        }

        private async Task StartReceivingSummary()
        {
            // Listening runs on a thread-pool thread. An HttpRequestException is logged and then
            // rethrown, so the resume handler can show the network alert.
            await Task.Run(async () =>
            {
                try
                {
                    _logService.Information("Start receiving summary - connect");

                    await _realtimeService.ListenToShowScanSummary(_showIds);
                }
                catch (HttpRequestException httpReqEx)
                {
                    _logService.Error(httpReqEx, nameof(StartReceivingSummary));
                    throw;
                }
            });
        }

        /// <summary>
        /// Holds the latest summary for each show id; a show with no summary yet contributes
        /// nothing to the totals.
        /// </summary>
        private IDictionary<string, VMShowScanSummary> _summaries = new Dictionary<string, VMShowScanSummary>();
        private bool _disposedValue;

        private void OnSummaryReceived(object recipient, VMShowScanSummary summary)
        {
            // Null summaries and summaries for shows outside the selection are logged and ignored.
            if (summary == null)
            {
                _logService.Information("OnSummaryReceived - summary is null");
                return;
            }

            if (!_showIds.Contains(summary.ShowId))
            {
                _logService.Information("OnSummaryReceived - {showId} is not part of the selection", summary.ShowId);
                return;
            }

            // Adds or replaces the entry, so only the newest summary per show is counted.
            if (!_summaries.ContainsKey(summary.ShowId))
            {
                _summaries.Add(summary.ShowId, summary);
            }
            else
            {
                _summaries[summary.ShowId] = summary;
            }

            var ticketSoldInSectionCount = 0;
            var ticketScannedInSectionCount = 0;

            // For example, stored summaries of 100/40 and 50/10 give total 150 and totalScanned
            // 50.
            var total = _summaries.Values.Sum(s => s.Total);
            var totalScanned = _summaries.Values.Sum(s => s.TotalScanned);

            // Flattens the detail entries of every stored show and drops null entries before the
            // section match.
            var details = _summaries.Values.SelectMany(s => s.Detail).Where(d => d != null).ToArray();

            // Section counts are computed only when a section is set, by exact string match on
            // Section; otherwise both counts stay 0.
            if (IsCurrentlyScanningASection)
            {
                var sectionDetails = details.Where(d => d?.Section == CurrentlyScanningSection).ToArray();
                ticketSoldInSectionCount = sectionDetails.Sum(d => d.Total);
                ticketScannedInSectionCount = sectionDetails.Sum(d => d.TotalScanned);
            }
            _logService.Information("OnSummaryReceived - {showId} - total: {total} totalScanned: {totalScanned} ticketSoldInSection: {ticketSoldInSection} ticketScannedInSection: {ticketScannedInSection}",
                summary.ShowId, total, totalScanned, ticketSoldInSectionCount, ticketScannedInSectionCount);

            // All four counts are set together on the main thread, so bindings update from one
            // consistent computation.
            _deviceService.InvokeOnMainThread(() =>
            {
                TicketsSoldCount = total;
                TicketsScannedCount = totalScanned;
                TicketsSoldInSectionCount = ticketSoldInSectionCount;
                TicketsScannedInSectionCount = ticketScannedInSectionCount;
            });
        }

        protected virtual void Dispose(bool disposing)
        {
            // The flag makes repeated calls do nothing, so unsubscribing and unlistening happen at
            // most once.
            if (!_disposedValue)
            {
                if (disposing)
                {
                    _messenger.UnregisterAll(this);
                    // Stops listening for the same ids that StartReceivingSummary listened to.
                    _realtimeService.UnlistenToShowScanSummary(_showIds);
                }


                _disposedValue = true;
            }
        }

        public void Dispose()
        {
            Dispose(disposing: true);
            // Skips finalization for this object, since cleanup has already run.
            GC.SuppressFinalize(this);
        }
    }
}
