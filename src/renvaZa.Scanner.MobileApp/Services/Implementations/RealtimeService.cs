using CommunityToolkit.Mvvm.Messaging;
using renvaZa.Infrastructure;
using renvaZa.Scanner.DTO;
using renvaZa.Scanner.MobileApp.Model.Messaging;
using renvaZa.Scanner.MobileApp.Utilities;
using Microsoft.AspNetCore.Http.Connections.Client;
using Microsoft.AspNetCore.SignalR.Client;
using Microsoft.Extensions.Logging;
using Serilog;
using System.Net;

namespace renvaZa.Scanner.MobileApp.Services.Implementations
{
    public partial class RealtimeService : IRealtimeService
    {
        private readonly IMessenger _messenger;
        private readonly IPreferencesService _preferencesService;
        private readonly ILogService _logService;
        private readonly ITokenUtility _tokenUtility;
        private HubConnection _hubConnection;
        private IDisposable? _showScanSummarySubscription;
        private IDisposable? _showScanActivitiesSubscription;
        private CancellationTokenSource? _disconnectCancellationTokenSource = new CancellationTokenSource();

        public RealtimeService(ITokenUtility tokenUtility, IMessenger messenger, IPreferencesService preferencesService, ILogService logService)
        {
            _tokenUtility = tokenUtility.NotNull(nameof(tokenUtility));
            _messenger = messenger.NotNull(nameof(messenger));
            _preferencesService = preferencesService.NotNull(nameof(preferencesService));
            _logService = logService.NotNull(nameof(logService));

            _logService.Information("RealtimeService Initialize");

            // The URL is fixed at construction; later changes to ApiUrl do not affect this
            // connection.
            var baseUri = new Uri(_preferencesService.ApiUrl);
            var url = new Uri(baseUri, "v2/signalr");

            // The same policy instance is read by the token provider below, so it can see the
            // retry count.
            var retryStrategy = new ScannerServerRetryPolicy(_logService);

            _hubConnection = new HubConnectionBuilder()
                .WithUrl(url,
                    options =>
                    {
                        // SignalR calls this on every connect and reconnect attempt. When the
                        // retry count is a nonzero multiple of 5 (5, 10, 15…), the token is
                        // refreshed first. A failed refresh is logged and the stored token is
                        // still returned.
                        options.AccessTokenProvider = async () =>
                        {
                            _logService.Information("Calling AccessTokenProvider. Retry: {retry}", retryStrategy.RetryCount);

                            // The count never resets, so it tallies reconnect attempts over this
                            // service's lifetime.
                            if (retryStrategy.RetryCount > 0 && retryStrategy.RetryCount % 5 == 0)
                            {
                                try
                                {
                                    await tokenUtility.RefreshToken();
                                }
                                catch (Exception ex)
                                {
                                    _logService.Error(ex, "AccessTokenProvider");
                                }
                            }

                            return await _preferencesService.GetIdToken();
                        };
                    })
                .WithAutomaticReconnect(retryStrategy)
                .ConfigureLogging(logging =>
                {
                    // Trace lets all SignalR client events through; the global Serilog logger then
                    // keeps only Information and above.
                    logging.SetMinimumLevel(LogLevel.Trace);
                    // Null makes the provider use the global Log.Logger that LogService sets.
                    logging.AddSerilog(null);
                }).Build();
            _hubConnection.Closed += _hubConnection_Closed;
            _hubConnection.Reconnected += _hubConnection_Reconnected;
            _hubConnection.Reconnecting += _hubConnection_Reconnecting;

            _messenger.Register<LifecycleEvent>(this, OnLifecycleEvent);
        }

        private Task _hubConnection_Closed(Exception? exception)
        {
            if (exception is not null)
            {
                _logService.Error(exception, "RealtimeService - Hub connection closed with exception");
            }
            else
            {
                _logService.Information("RealtimeService - Hub connection closed");
            }

            return Task.CompletedTask;
        }

        private async Task _hubConnection_Reconnecting(Exception? arg)
        {
            if (arg is null)
            {
                _logService.Information("RealtimeService - Hub reconnecting");
                return;
            }

            if (arg is HttpRequestException httpException)
            {
                // After a 401, refreshing the token means the next attempt's AccessTokenProvider
                // returns the new one. Other errors are only logged.
                if (httpException.StatusCode == HttpStatusCode.Unauthorized)
                {
                    _logService.Information("RealtimeService - Hub reconnecting - Got an Unauthorized error. Refreshing token");

                    try
                    {
                        await _tokenUtility.RefreshToken();
                    }
                    catch (Exception ex)
                    {
                        _logService.Error(ex, nameof(_hubConnection_Reconnecting));
                    }
                }
            }

            _logService.Error(arg, "RealtimeService - Hub reconnecting");

            return;
        }

        private Task _hubConnection_Reconnected(string? arg)
        {
            _logService.Information("Connection reconnected {message}", arg ?? "");

            return Task.CompletedTask;
        }

        public async Task ListenToShowScanSummary(string[] showIds)
        {
            if (_showScanSummarySubscription is not null)
            {
                // Remove clears every handler for the method name, so after re-registering exactly
                // one handler is left.
                _hubConnection.Remove("ReceiveShowScanSummary");
                _showScanSummarySubscription.Dispose();
                _showScanSummarySubscription = null;
            }

            // The hub must be connected before SendAsync, so Connect runs before any listen
            // message.
            await Connect();

            _showScanSummarySubscription = _hubConnection.On<VMShowScanSummary>("ReceiveShowScanSummary", OnReceiveShowScanSummary);

            foreach (var id in showIds)
            {
                _logService.Information("Listen to shows {showId}", id);
                // Ids are sent one at a time; an exception stops the loop and leaves the remaining
                // ids unsent.
                await _hubConnection.SendAsync("ListenToShowSummary", id);
            }
        }

        public async Task UnlistenToShowScanSummary(string[] showIds)
        {
            if (_showScanSummarySubscription is not null)
            {
                // The handler is dropped for all shows, even if showIds lists only some of them.
                _hubConnection.Remove("ReceiveShowScanSummary");
                _showScanSummarySubscription.Dispose();
                _showScanSummarySubscription = null;
            }

            foreach (var id in showIds)
            {
                _logService.Information("Unlisten to shows {showId}", id);
                await _hubConnection.SendAsync("UnlistenToShowSummary", id);
            }

            // A disconnect is scheduled only once neither subscription remains.
            DisconnectIfNoListeners();
        }

        public async Task ListenToShowScanActivities(string[] showIds)
        {
            if (_showScanActivitiesSubscription is not null)
            {
                _hubConnection.Remove("SendScan");
                _showScanActivitiesSubscription.Dispose();
                _showScanActivitiesSubscription = null;
            }

            await Connect();

            _showScanActivitiesSubscription = _hubConnection.On<VMShowScan>("SendScan", OnSendScanReceived);

            foreach (var id in showIds)
            {
                _logService.Information("Listen to shows activities {showId}", id);
                await _hubConnection.SendAsync("ListenToScanActivities", id);
            }
        }

        public async Task UnlistenToShowScanActivities(string[] showIds)
        {
            if (_showScanActivitiesSubscription is not null)
            {
                _hubConnection.Remove("SendScan");
                _showScanActivitiesSubscription.Dispose();
                _showScanActivitiesSubscription = null;
            }

            foreach (var id in showIds)
            {
                _logService.Information("Unlisten to shows activities {showId}", id);
                await _hubConnection.SendAsync("UnlistenToScanActivities", id);
            }

            DisconnectIfNoListeners();
        }

        private void OnLifecycleEvent(object recipient, LifecycleEvent message)
        {
            if (message == LifecycleEvent.Stopped)
            {
                _showScanActivitiesSubscription?.Dispose();
                _showScanSummarySubscription?.Dispose();
                // Not awaited; the stop runs in the background.
                Disconnect();
                return;
            }

            return;
        }

        private void OnReceiveShowScanSummary(VMShowScanSummary summary)
        {
            _logService.Information("RealtimeService Received summary: {showId}", summary.ShowId);

            _messenger.Send(summary);
        }

        private void OnSendScanReceived(VMShowScan obj)
        {
            _logService.Information("RealtimeService - OnScanReceived {scanCode} in: {inCounter} out: {outCounter}", obj.Code, obj.InCounter, obj.OutCounter);

            _messenger.Send(obj);
            return;
        }

        private async Task Connect()
        {
            // Takes and cancels any pending delayed disconnect, so a listen within the 1 s window
            // keeps the connection. The exchange ensures only Connect or the delay continuation
            // claims the source.
            Interlocked.Exchange(ref _disconnectCancellationTokenSource, null)?.Cancel();

            if (_hubConnection.State == HubConnectionState.Connected)
            {
                _logService.Information("RealtimeService - Calling Connect but already connected");
                return;
            }

            if (_hubConnection.State == HubConnectionState.Connecting)
            {
                _logService.Information("RealtimeService - Calling Connect but already connecting");
                return;
            }

            if (_hubConnection.State == HubConnectionState.Reconnecting)
            {
                _logService.Information("RealtimeService - Calling Connect but already reconnecting");
                return;
            }

            // StartAsync is reached only from Disconnected, the one state in which the client
            // accepts it.
            if (_hubConnection.State != HubConnectionState.Disconnected)
            {
                _logService.Information("RealtimeService - Cannot connect, not in disconnected state ({state})", _hubConnection.State);
                return;
            }

            _logService.Information("RealtimeService - Connect");
            await _hubConnection.StartAsync();
        }

        private async Task Disconnect()
        {
            _logService.Information("RealtimeService - Disconnect");
            await _hubConnection.StopAsync();
        }

        private void DisconnectIfNoListeners()
        {
            if (_showScanActivitiesSubscription is not null)
            {
                return;
            }

            if (_showScanSummarySubscription is not null)
            {
                return;
            }

            // A new source for each call makes any older pending delay stale: it no longer matches
            // the field, so it will not disconnect.
            var disconnectCancellationTokenSource = _disconnectCancellationTokenSource = new CancellationTokenSource();
            _logService.Information("DisconnectIfNoListeners");
            // ContinueWith runs whether the delay finishes or is cancelled; the continuation's
            // inner task is not awaited by anyone.
            Task.Delay(1000, disconnectCancellationTokenSource.Token).ContinueWith(async t =>
            {
                // Only the latest delay, not cancelled nor taken by Connect, may disconnect.
                var current = Interlocked.CompareExchange(ref _disconnectCancellationTokenSource, null, disconnectCancellationTokenSource) == disconnectCancellationTokenSource;
                if (current)
                {
                    disconnectCancellationTokenSource.Dispose();
                }

                // A cancelled task also counts as completed, hence the explicit IsCanceled check.
                if (current && t.IsCompleted && !t.IsFaulted && !t.IsCanceled)
                {
                    _logService.Information("DisconnectIfNoListeners - Disconnecting");
                    await Disconnect();
                }
                else
                {
                    _logService.Information("DisconnectIfNoListeners - Cancelled");
                }
            }, TaskScheduler.Default);
        }
    }

    public partial class RealtimeService
    {
        /// <summary>
        /// Delays cycle through 2, 5, 10, 15 and 30 s and then start over. Because it never returns
        /// null, reconnecting never gives up.
        /// </summary>
        private class ScannerServerRetryPolicy : IRetryPolicy
        {
            private readonly ILogService _logService;
            private int _retryCount = 0;

            public int RetryCount { get { return _retryCount; } }

            private TimeSpan[] _retryInterval = new TimeSpan[]
            {
                TimeSpan.FromSeconds(2),
                TimeSpan.FromSeconds(5),
                TimeSpan.FromSeconds(10),
                TimeSpan.FromSeconds(15),
                TimeSpan.FromSeconds(30)
            };

            public ScannerServerRetryPolicy(ILogService logService)
            {
                _logService = logService ?? throw new ArgumentNullException(nameof(logService));
            }

            public TimeSpan? NextRetryDelay(RetryContext retryContext)
            {
                // Attempts 0 to 4 use indexes 0 to 4; attempt 5 wraps to index 0 and waits 2 s
                // again.
                var index = _retryCount++ % _retryInterval.Length;
                var delay = _retryInterval[index];

                _logService.Information("Signal: Trying to reconnect in {delay} {index}", delay, index);

                return delay;
            }
        }
    }
}
