/*
 * View model for the scan page. ApplyQueryAttributes must run before the page appears, because
 * Refresh, ScanList and both message handlers read _events, _eventIds and _section. On each
 * appearance it rebuilds the toolbar, shows the currently-scanning view and a device view chosen
 * from the stored scan method, then subscribes to scan messages and connects the scanner;
 * disappearance reverses this. A scanned code is sent to IScanService as an in or out activity
 * depending on ScanOutMode. A non-null result replaces the device view with a ScanResultView,
 * whose action messages trigger follow-up service calls or a return to scanning. The three
 * ContentView hosts and the toolbar overload taking items must be supplied by the page before use,
 * since the code dereferences them with the null-forgiving operator.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using renvaZa.Infrastructure;
using renvaZa.Scanner.DTO;
using renvaZa.Scanner.DTO.Requests.Scan;
using renvaZa.Scanner.MobileApp.Devices;
using renvaZa.Scanner.MobileApp.Factories;
using renvaZa.Scanner.MobileApp.Extensions;
using renvaZa.Scanner.MobileApp.Model;
using renvaZa.Scanner.MobileApp.Model.Messaging;
using renvaZa.Scanner.MobileApp.Services;
using renvaZa.Scanner.MobileApp.Utilities;
using renvaZa.Scanner.MobileApp.Views;
using Microsoft.Maui.ApplicationModel;
using C = renvaZa.Scanner.MobileApp.Properties.Resources;

namespace renvaZa.Scanner.MobileApp.ViewModels.ScanView
{
    public partial class ScanViewModel : BaseViewModel<ScanViewModel>, IQueryAttributable, IDisposable
    {
        private readonly IDeviceService _deviceService;
        private readonly IViewModelFactory _viewModelFactory;
        private readonly ILogService _logService;
        private readonly IPreferencesService _preferencesService;
        private readonly IMessenger _messagingCenter;
        private readonly ITokenUtility _tokenUtility;
        private readonly IScanService _scanService;
        private readonly IAlertUtility _alertUtility;
        private readonly INavigationUtility _navigationUtility;
        private readonly IQuantumScanner _quantumScanner;
        private readonly IViewFactory _viewFactory;
        /// <summary>
        /// Section passed with the scan requests; it comes from the query and may be null.
        /// </summary>
        private string? _section;
        private bool _disposedValue;
        /// <summary>
        /// Caches a granted camera permission so later camera views skip the permission check; it
        /// stays false after a denial.
        /// </summary>
        private bool _cameraPermissionGranted;

        /// <summary>
        /// Starts empty and is replaced by the list passed to the four-argument SetToolbarItems
        /// overload, which the parameterless overload then edits.
        /// </summary>
        private IList<ToolbarItem> _toolbarItems = new List<ToolbarItem>();
        private ToolbarItem? _toolbarItemsUseCameraScan;
        private ToolbarItem? _toolbarItemsUseKeyboardScan;
        private ToolbarItem? _toolbarItemsUseScannerScan;

        /// <summary>
        /// Events from the navigation query and their distinct ids, both set only in
        /// ApplyQueryAttributes.
        /// </summary>
        private VMShow[]? _events;
        private string[]? _eventIds;

        /// <summary>
        /// When true, scanned codes go to PerformOutActivity instead of PerformScanActivity;
        /// toggled only by the ScanOut command.
        /// </summary>
        [ObservableProperty]
        private bool _scanOutMode;

        /// <summary>
        /// Set true after a device view is built and false when a result view replaces it.
        /// </summary>
        [ObservableProperty]
        private bool _isDeviceViewVisible;

        /// <summary>
        /// True while a scan request runs; always written through InvokeOnMainThread because the
        /// handlers can run off the UI thread.
        /// </summary>
        [ObservableProperty]
        private bool _scanOperationInProgress;

        public ScanViewModel(IAlertUtility alertUtility, IDeviceService deviceService, ILogService logService,
            IMessenger messagingCenter, INavigationUtility navigationUtility, IPreferencesService preferencesService,
            IQuantumScanner quantumScanner, IScanService scanService, ITokenUtility tokenUtility, IViewFactory viewFactory,
            IViewModelFactory viewModelFactory)
        {
            logService.Information("ScanViewModel constructor");

            _alertUtility = alertUtility.NotNull(nameof(alertUtility));
            _deviceService = deviceService.NotNull(nameof(deviceService));
            _logService = logService.NotNull(nameof(logService));
            _messagingCenter = messagingCenter.NotNull(nameof(messagingCenter));
            _navigationUtility = navigationUtility.NotNull(nameof(navigationUtility));
            _preferencesService = preferencesService.NotNull(nameof(preferencesService));
            _quantumScanner = quantumScanner.NotNull(nameof(quantumScanner));
            _scanService = scanService.NotNull(nameof(scanService));
            _tokenUtility = tokenUtility.NotNull(nameof(tokenUtility));
            _viewFactory = viewFactory.NotNull(nameof(viewFactory));
            _viewModelFactory = viewModelFactory.NotNull(nameof(viewModelFactory));

            // This subscription lasts for the object's whole life and is dropped only by
            // UnregisterAll in Dispose, unlike the page-scoped subscriptions made in
            // PageAppearing.
            _messagingCenter.Register<LifecycleEvent>(this, OnLifecycleEvent);
        }

        [RelayCommand]
        private async Task ScanOut()
        {
            // The same Yes/No dialog both enters and leaves scan-out mode, with a different
            // explanation text for each direction.
            if (ScanOutMode)
            {
                var result = await _alertUtility.Display(Properties.Resources.ScanOut,
                                                         Properties.Resources.ScanOutExitExplanation,
                                                         Properties.Resources.Yes,
                                                         Properties.Resources.No);
                // Answering Yes here leaves scan-out mode, so true becomes false; answering No
                // keeps it on.
                ScanOutMode = !result;
            }
            else
            {
                var result = await _alertUtility.Display(Properties.Resources.ScanOut,
                                                         Properties.Resources.ScanOutExplanation,
                                                         Properties.Resources.Yes,
                                                         Properties.Resources.No);
                ScanOutMode = result;
            }
        }

        [RelayCommand]
        private void UseScannerScan()
        {
            // Each of the three scan-method commands stores the choice in preferences first,
            // because CurrentScanModeChanged and SetScannerDeviceView read the method back from
            // there.
            _preferencesService.ScanMethod = ScanMethod.QuantumScanner;
            CurrentScanModeChanged();
        }

        [RelayCommand]
        private void UseKeyboardScan()
        {
            _preferencesService.ScanMethod = ScanMethod.Keyboard;
            CurrentScanModeChanged();
        }

        [RelayCommand]
        private void UseCameraScan()
        {
            _preferencesService.ScanMethod = ScanMethod.Camera;
            CurrentScanModeChanged();
        }

        [RelayCommand]
        private void PageAppearing()
        {
            _logService.Information("ScanViewModel - PageAppearing");

            // SetToolbarItems and SetScannerDeviceView queue their work on the main thread,
            // whereas Refresh builds the currently-scanning view directly on the calling thread.
            SetToolbarItems();
            Refresh();
            SetScannerDeviceView();

            // These registrations are paired with the Unregister calls in PageDisappearing. The
            // messenger rejects a second registration of the same recipient and message type, so
            // skipping the unregister would make the next appearance fail.
            _messagingCenter.Register<CodeScannedMessage>(this, OnCodeScanned);
            _messagingCenter.Register<ScanResultActionMessage>(this, OnScanResultActionMessage);

            // The scanner connects only after the handlers are registered, so codes it reports are
            // not missed.
            _quantumScanner.Connect();
        }

        [RelayCommand]
        private void PageDisappearing()
        {
            _logService.Information("ScanViewModel - PageDisappearing");

            // Disconnecting before unregistering stops new scans from arriving while the views are
            // being torn down.
            _quantumScanner.Disconnect();

            _messagingCenter.Unregister<CodeScannedMessage>(this);
            _messagingCenter.Unregister<ScanResultActionMessage>(this);

            DisposeCurrentlyScanningView();
            DisposeCurrentScannerDeviceView();
            DisposeCurrentScanResultView();
        }

        public ContentView? CurrentlyScanningContentView { get; set; }

        public ContentView? ScannerDeviceView { get; set; }

        public ContentView? ScannerResultView { get; set; }

        [RelayCommand]
        private async Task ScanList()
        {
            // Relies on ApplyQueryAttributes having set _events.
            await _navigationUtility.GoToScanListView(_events!, _section);
        }

        public void ApplyQueryAttributes(IDictionary<string, object> query)
        {
            _logService.Information("ApplyQueryAttributes");
            _logService.Information("Is main thread: {IsMainThread}", MainThread.IsMainThread);

            // The cast throws if the value under "events" is not a VMShow array, so navigation to
            // this page must always supply it.
            _events = (VMShow[])query["events"];
            // Duplicate ids collapse: two events sharing one id give a single entry, which matters
            // for the single-event check in the CreateLetIn branch.
            _eventIds = _events.Select(e => e.Id).Distinct().ToArray();
            // The "as" cast yields null when the value is not a string, leaving the section unset.
            _section = query["section"] as string;
            _logService.Information("************* Event {0} - {1}", string.Join(',', _events.Select(e => e.Name)), _section);
        }

        private void CurrentScanModeChanged()
        {
            SetToolbarItems();
            // While a result is on screen the device view is not rebuilt; the new method takes
            // effect when the result is dismissed and SetScannerDeviceView runs again.
            if (ScannerResultView!.Content == null)
            {
                SetScannerDeviceView();
            }
        }

        private void SetScannerDeviceView()
        {
            _logService.Information("Setting scan device content view");

            // All of the work runs inside a main-thread callback, because it replaces view content
            // and may await the camera permission dialog.
            _deviceService.InvokeOnMainThread(async () =>
            {
                DisposeCurrentScannerDeviceView();
                (ScannerDeviceView!.Content?.BindingContext as IScanningDeviceViewModel)?.Dispose();

                // The fallbacks below change only the local copy; the stored preference is
                // overwritten only when camera permission is refused.
                var scanMethod = _preferencesService.ScanMethod;

                if (scanMethod == ScanMethod.None)
                {
                    scanMethod = ScanMethod.Keyboard;
                }

                // Example: a stored Camera method on a device without a camera gives the keyboard
                // view here, while preferences still hold Camera.
                if (scanMethod == ScanMethod.Camera && !_deviceService.CameraIsSupported)
                {
                    scanMethod = ScanMethod.Keyboard;
                }

                if (scanMethod == ScanMethod.Keyboard || scanMethod == ScanMethod.KeyboardContinuous)
                {
                    _logService.Information("Scan method is using keyboard");
                    ScannerDeviceView!.Content = _viewFactory.CreateKeyboardScanView();
                }
                else if (scanMethod == ScanMethod.QuantumScanner && _quantumScanner.IsSupported)
                {
                    _logService.Information("Scan method is using Quantum scanner");
                    ScannerDeviceView!.Content = _viewFactory.CreateQuantumScanView();
                }
                else if (scanMethod == ScanMethod.Camera && _deviceService.CameraIsSupported)
                {
                    // The permission is requested only while no grant has been cached, so a
                    // granted camera asks once per view model instance.
                    if (!_cameraPermissionGranted)
                    {
                        _cameraPermissionGranted = await AskForCameraPermission();
                    }

                    if (!_cameraPermissionGranted)
                    {
                        // On refusal the preference is switched to Keyboard and the method
                        // re-enters itself. The second pass takes the keyboard branch, which
                        // cannot recurse again.
                        _preferencesService.ScanMethod = ScanMethod.Keyboard;
                        SetScannerDeviceView();
                        return;
                    }

                    _logService.Information("Scan method is using camera.");
                    ScannerDeviceView!.Content = _viewFactory.CreateCameraScanView();
                }

                IsDeviceViewVisible = true;
                (ScannerDeviceView?.Content?.BindingContext as KeyboardScanViewModel)?.Focus();
            });
        }

        private void DisposeCurrentScannerDeviceView()
        {
            // In KeyboardContinuous mode the device view is left in place, so callers such as
            // OnCodeScanned and SetResultView do not clear it between scans.
            if (_preferencesService.ScanMethod == ScanMethod.KeyboardContinuous)
            {
                return;
            }

            _deviceService.InvokeOnMainThread(() =>
            {
                // The content is detached before its view model is disposed, so the page no longer
                // shows a view whose binding context is being disposed.
                var currentView = ScannerDeviceView!.Content as ContentView;
                ScannerDeviceView!.Content = null;

                if (currentView == null)
                {
                    return;
                }

                (currentView.BindingContext as IScanningDeviceViewModel)?.Dispose();
            });
        }

        private void DisposeCurrentScanResultView()
        {
            _deviceService.InvokeOnMainThread(() =>
            {
                // Content that is not a ScanResultView is still cleared but not disposed.
                var currentResultView = ScannerResultView!.Content as ScanResultView;
                ScannerResultView!.Content = null;

                if (currentResultView == null)
                {
                    return;
                }

                currentResultView.Dispose();
            });
        }

        /// <summary>
        /// Returns early when nothing is shown. Otherwise the view is disposed on the calling
        /// thread and only the content reset is queued on the main thread; the cast throws if the
        /// content is another view type.
        /// </summary>
        private void DisposeCurrentlyScanningView()
        {
            if (CurrentlyScanningContentView?.Content == null)
            {
                return;
            }

            ((CurrentlyScanningView)CurrentlyScanningContentView.Content).Dispose();

            _deviceService.InvokeOnMainThread(() =>
            {
                CurrentlyScanningContentView.Content = null;
            });
        }

        /// <summary>
        /// Disconnects the scanner when the app is deactivated and reconnects it on activation.
        /// This handler stays subscribed from construction until Dispose.
        /// </summary>
        private void OnLifecycleEvent(object recipient, LifecycleEvent message)
        {
            _logService.Information("ScanViewModel lifecycle {cycle}", message.Cycle);

            if (message == LifecycleEvent.Deactivated)
            {
                _quantumScanner.Disconnect();
            }

            if (message == LifecycleEvent.Activated)
            {
                _quantumScanner.Connect();
            }
        }

        /// <summary>
        /// The async void handler moves the work onto a pool thread with Task.Run. UI updates go
        /// through InvokeOnMainThread or the helper methods, and errors are caught inside so none
        /// escape the void method.
        /// </summary>
        private async void OnScanResultActionMessage(object recipient, ScanResultActionMessage message)
        {
            await Task.Run(async () =>
            {
                _logService.Information("Scan result action: {action} - Scan out: {scanOutMode} MainThread: {IsMainThread}", message.Action, ScanOutMode, MainThread.IsMainThread);
                try
                {
                    _deviceService.InvokeOnMainThread(() => ScanOperationInProgress = true);
                    // Each action starts by removing the current result view. The branches below
                    // then show either a new result or the device view again.
                    DisposeCurrentScanResultView();

                    if (message.Action == ScanResultActionMessageAction.GoBackToScanning)
                    {
                        SetScannerDeviceView();
                        return;
                    }

                    if (message.Action == ScanResultActionMessageAction.PerformScanActivityBypassingSection)
                    {
                        // Repeats the in-scan with a null section for the code carried in the
                        // earlier result; a null result leaves neither view shown.
                        var result = await _scanService.PerformScanActivity(_eventIds!, message.PerformScanActivityResult!.Scan!.Code!, VMScanDirection.In, null);
                        if (result != null)
                        {
                            SetResultView(message.ScannedCode, result);
                        }

                        return;
                    }

                    if (message.Action == ScanResultActionMessageAction.CreateLetIn)
                    {
                        // Let-in creation needs exactly one event. Example: two distinct event ids
                        // show an error and return to scanning without calling the service.
                        if (_eventIds!.Length > 1)
                        {
                            await _alertUtility.Display(C.Error, C.CannotLetInMultipleScanning, C.OK);
                            SetScannerDeviceView();
                            return;
                        }

                        var result = await _scanService.CreateLetIn(_eventIds[0], message.ScannedCode!, _section!);
                        if (result != null)
                        {
                            SetResultView(message.ScannedCode, result);
                        }

                        return;
                    }

                    if (message.Action == ScanResultActionMessageAction.LetIn ||
                        message.Action == ScanResultActionMessageAction.LetInBypassingValidity)
                    {
                        // LetIn and LetInBypassingValidity share one call; only the bypass flag
                        // differs.
                        var bypassValidityCheck = message.Action == ScanResultActionMessageAction.LetInBypassingValidity;
                        var result = await _scanService.PerformInActivity(_eventIds!, message.PerformScanActivityResult!.Scan!.Code!, _section!, bypassValidityCheck);
                        if (result != null)
                        {
                            SetResultView(message.ScannedCode, result);
                        }

                        return;
                    }

                    if (message.Action == ScanResultActionMessageAction.LetOut)
                    {
                        // The code from the earlier result is passed unchanged, in the position
                        // where OnCodeScanned passes scannedCode.MD5().
                        var md5 = message.PerformScanActivityResult!.Scan!.Code!;
                        var result = await _scanService.PerformOutActivity(_eventIds!, md5, _section!);
                        // Unlike the other branches, a null result here returns to scanning.
                        if (result != null)
                        {
                            SetResultView(message.ScannedCode, result);
                        }
                        else
                        {
                            SetScannerDeviceView();
                        }

                        return;
                    }
                }
                catch (HttpRequestException ex)
                {
                    // Network failures show a fixed message, other exceptions show their own
                    // message; both paths then return to scanning.
                    _logService.Error(ex, nameof(OnScanResultActionMessage));
                    await _alertUtility.Display(C.Error, C.NetworkIsUnreachable, C.OK);
                    SetScannerDeviceView();
                }
                catch (Exception ex)
                {
                    _logService.Error(ex, nameof(OnScanResultActionMessage));
                    await _alertUtility.Display(C.Error, ex.Message, C.OK);
                    SetScannerDeviceView();
                }
                finally
                {
                    // Runs on every exit, including the early returns, so the progress flag is
                    // always cleared.
                    _deviceService.InvokeOnMainThread(() => ScanOperationInProgress = false);
                }
            });
        }

        private async void OnCodeScanned(object recipient, CodeScannedMessage message)
        {
            try
            {
                _deviceService.InvokeOnMainThread(() => ScanOperationInProgress = true);
                // Both views are cleared before the request, so nothing stale stays on screen
                // while the service call runs.
                DisposeCurrentScannerDeviceView();
                DisposeCurrentScanResultView();

                // The code is cleaned and trimmed once, and this form is what gets logged, hashed
                // for the service and passed to the result view.
                var scannedCode = message.Code.RemoveSpecialCharacters().Trim();
                _logService.Information("Code scanned: {code} Scan out: {scanOutMode}", scannedCode, ScanOutMode);

                if (ScanOutMode)
                {
                    // In scan-out mode a null result returns to scanning instead of signalling an
                    // expired session.
                    var outResult = await _scanService.PerformOutActivity(_eventIds!, scannedCode.MD5(), _section!);
                    if (outResult != null)
                    {
                        SetResultView(scannedCode, outResult);
                    }
                    else
                    {
                        SetScannerDeviceView();
                    }

                    return;
                }

                var result = await _scanService.PerformScanActivity(_eventIds!, scannedCode.MD5(), VMScanDirection.In, _section);
                _logService.Information("OnCodeScanned valid: {valid} reason: {reason} Scan out: {scanOutMode}", result?.Valid, result?.Reasons, ScanOutMode);
                // For an in-scan, a null result is treated as an expired session: an alert is
                // shown and the app navigates to login.
                if (result == null)
                {
                    await _alertUtility.Display(C.Error, C.ExpiredSession, C.OK);
                    await _navigationUtility.GoToLoginView();

                    return;
                }

                SetResultView(scannedCode, result);
            }
            catch (HttpRequestException ex)
            {
                _logService.Error(ex, nameof(OnCodeScanned));
                await _alertUtility.Display(C.Error, C.NetworkIsUnreachable, C.OK);
                // The views are cleared again in case the failure happened after part of the UI
                // was changed, then scanning restarts.
                DisposeCurrentScannerDeviceView();
                DisposeCurrentScanResultView();
                SetScannerDeviceView();
            }
            catch (Exception ex)
            {
                _logService.Error(ex, nameof(OnCodeScanned));
                await _alertUtility.Display(C.Error, ex.Message, C.OK);
                SetScannerDeviceView();
            }
            finally
            {
                _deviceService.InvokeOnMainThread(() => ScanOperationInProgress = false);
            }
        }

        private void SetResultView(string? scannedCode, PerformScanActivityResult result)
        {
            // The whole swap runs on the main thread. The device view is hidden and both hosts are
            // cleared before the new result view is set, so only one result view exists at a time.
            _deviceService.InvokeOnMainThread(() =>
            {
                IsDeviceViewVisible = false;

                DisposeCurrentScannerDeviceView();
                DisposeCurrentScanResultView();

                // The result view model gets the full event list as well as the raw scanned code
                // and the service result.
                var view = new ScanResultView(_viewModelFactory.CreateScanResultViewModel(_events!, scannedCode, result));
                ScannerResultView!.Content = view;

                (ScannerDeviceView?.Content?.BindingContext as KeyboardScanViewModel)?.Focus();
            });
        }

        private void Refresh()
        {
            // IsWorking guards against re-entry; the currently-scanning view is created only when
            // the host is empty, so repeated appearances reuse it until PageDisappearing disposes
            // it.
            if (IsWorking)
            {
                return;
            }

            IsWorking = true;

            if (CurrentlyScanningContentView!.Content == null)
            {
                var currentlyScanningViewModel = _viewModelFactory.CreateCurrentlyScanningViewModel(_events!, _section);
                CurrentlyScanningContentView.Content = new CurrentlyScanningView(currentlyScanningViewModel);
            }

            IsWorking = false;
        }

        /// <summary>
        /// Runs once; later calls only log. UnregisterAll also removes the lifecycle subscription
        /// from the constructor, and the three views are then torn down as on page disappearance.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            _logService.Information("ScanViewModel - dispose - disposedValue: {disposedValue}", _disposedValue);
            _logService.Information("ScanViewModel - dispose - disposing: {disposing}", disposing);

            if (!_disposedValue)
            {
                if (disposing)
                {
                    _logService.Information("ScanViewModel - dispose - setting CodeScanned to null");
                    _messagingCenter.UnregisterAll(this);

                    DisposeCurrentlyScanningView();
                    DisposeCurrentScanResultView();
                    DisposeCurrentScannerDeviceView();
                }

                _disposedValue = true;
            }
        }

        public void Dispose()
        {
            Dispose(disposing: true);
            GC.SuppressFinalize(this);
        }

        private async Task<bool> AskForCameraPermission()
        {
            // The current status is checked first so the system prompt appears only when the
            // permission is not yet granted.
            var status = await Microsoft.Maui.ApplicationModel.Permissions.CheckStatusAsync<Microsoft.Maui.ApplicationModel.Permissions.Camera>();
            if (status == PermissionStatus.Granted)
            {
                return true;
            }

            status = await Microsoft.Maui.ApplicationModel.Permissions.RequestAsync<Microsoft.Maui.ApplicationModel.Permissions.Camera>();
            if (status == PermissionStatus.Granted)
            {
                return true;
            }

            // A refusal shows an alert and returns false, and the caller then switches the stored
            // method to Keyboard.
            await _alertUtility.Display(C.Error, C.MustActivateCameraPermission, C.OK);
            return false;
        }

        /// <summary>
        /// Supplied by the page with its toolbar collection and the three scan-method items. It
        /// must be called before the parameterless overload, which uses these fields with the
        /// null-forgiving operator.
        /// </summary>
        internal void SetToolbarItems(IList<ToolbarItem> toolbarItems,
                                      ToolbarItem toolbarItemsUseCameraScan,
                                      ToolbarItem toolbarItemsUseKeyboardScan,
                                      ToolbarItem toolbarItemsUseScannerScan)
        {
            _toolbarItems = toolbarItems;
            _toolbarItemsUseCameraScan = toolbarItemsUseCameraScan;
            _toolbarItemsUseKeyboardScan = toolbarItemsUseKeyboardScan;
            _toolbarItemsUseScannerScan = toolbarItemsUseScannerScan;
        }

        internal void SetToolbarItems()
        {
            _logService.Information("Setting toolbar items");
            _deviceService.InvokeOnMainThread(() =>
            {
                // All three items are removed first so none is added twice. Example: with Keyboard
                // current, a camera and no Quantum scanner, only the camera item is added back.
                _toolbarItems.Remove(_toolbarItemsUseCameraScan!);
                _toolbarItems.Remove(_toolbarItemsUseKeyboardScan!);
                _toolbarItems.Remove(_toolbarItemsUseScannerScan!);

                var currentScanMethod = _preferencesService.ScanMethod;

                if (currentScanMethod != ScanMethod.Camera && _deviceService.CameraIsSupported)
                {
                    _toolbarItems.Add(_toolbarItemsUseCameraScan!);
                }

                // Keyboard has no support check, so its item is shown whenever another method is
                // current.
                if (currentScanMethod != ScanMethod.Keyboard && currentScanMethod != ScanMethod.KeyboardContinuous)
                {
                    _toolbarItems.Add(_toolbarItemsUseKeyboardScan!);
                }

                if (currentScanMethod != ScanMethod.QuantumScanner && _quantumScanner.IsSupported)
                {
                    _toolbarItems.Add(_toolbarItemsUseScannerScan!);
                }
            });
        }
    }
}
