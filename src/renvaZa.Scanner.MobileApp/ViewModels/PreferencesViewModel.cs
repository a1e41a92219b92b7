/*
 * Backs a settings screen that loads the scanner name, the autonomous-mode switch and timer, and
 * one flag per barcode symbology from the preferences service, then writes every one of them back
 * whenever any property change is raised. Barcode flags are stored as a single array of symbology
 * names, which two mirror-image methods convert to and from the individual booleans. Two commands
 * share the IsWorking flag: logout resets the token utility, and log upload sends logs tagged with
 * the device name and shows any failure in an alert.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using renvaZa.Infrastructure;
using renvaZa.Scanner.MobileApp.Properties;
using renvaZa.Scanner.MobileApp.Services;
using renvaZa.Scanner.MobileApp.Utilities;
using System.Linq;

namespace renvaZa.Scanner.MobileApp.ViewModels
{
    public partial class PreferencesViewModel : BaseViewModel<PreferencesViewModel>
    {
        /// <summary>
        /// Each service is checked with NotNull in the constructor, so later members use them
        /// without null checks.
        /// </summary>
        readonly IAlertUtility _alertUtility;
        readonly INullablePreferencesService _preferencesService;
        readonly ITokenUtility _tokenUtility;
        readonly IDeviceService _deviceService;
        readonly IMiscService _miscService;

        [ObservableProperty]
        private bool _autonomousModeEnabled;

        [ObservableProperty]
        private string? _scannerName;

        /// <summary>
        /// The initial 10 is replaced in the constructor by the stored timer value.
        /// </summary>
        [ObservableProperty]
        private int _autonomousModeTimer = 10;

        /// <summary>
        /// Each symbology flag below pairs with one name string in BarcodePropertiesToPreference
        /// and BarcodePreferenceToProperties.
        /// </summary>
        [ObservableProperty]
        private bool _codeAztec;

        [ObservableProperty]
        private bool _codeCodabar;

        [ObservableProperty]
        private bool _codeCode39;

        [ObservableProperty]
        private bool _codeCode93;

        [ObservableProperty]
        private bool _codeCode128;

        [ObservableProperty]
        private bool _codeDataMatrix;

        [ObservableProperty]
        private bool _codeEan8;

        [ObservableProperty]
        private bool _codeEan13;

        [ObservableProperty]
        private bool _codeItf;

        [ObservableProperty]
        private bool _codeMaxiCode;

        [ObservableProperty]
        private bool _codePdf417;

        [ObservableProperty]
        private bool _codeQrCode;

        [ObservableProperty]
        private bool _codeRss14;

        [ObservableProperty]
        private bool _codeRssExpanded;

        [ObservableProperty]
        private bool _codeUpcA;

        [ObservableProperty]
        private bool _codeUpcE;

        [ObservableProperty]
        private bool _codeUpcEanExtension;

        [ObservableProperty]
        private bool _codeMsi;

        [ObservableProperty]
        private bool _codePlessey;

        [ObservableProperty]
        private bool _codeImb;

        [ObservableProperty]
        private bool _codePharmaCode;

        public PreferencesViewModel(
            IAlertUtility alertUtility,
            IDeviceService deviceService,
            ILogService logService,
            IMiscService miscService,
            INullablePreferencesService preferencesService,
            ITokenUtility tokenUtility)
        {
            _alertUtility = alertUtility.NotNull(nameof(alertUtility));
            _deviceService = deviceService.NotNull(nameof(deviceService));
            _miscService = miscService.NotNull(nameof(miscService));
            _preferencesService = preferencesService.NotNull(nameof(preferencesService));
            _tokenUtility = tokenUtility.NotNull(nameof(tokenUtility));
            // Backing fields are assigned directly so that these loads raise no change
            // notification and don't trigger the write-back in OnPropertyChanged.
            _scannerName = _preferencesService.ScannerName;
            _autonomousModeEnabled = _preferencesService.AutonomousModeEnabled;
            _autonomousModeTimer = _preferencesService.AutonomousModeTimer;
            // Unlike the lines above, this sets the generated properties, so each flag that
            // becomes true raises a change notification and runs OnPropertyChanged during
            // construction.
            BarcodePreferenceToProperties(_preferencesService);
        }

        /// <summary>
        /// Any notification, whichever property it names, pushes the full current state into
        /// preferences and re-evaluates the Logout command's CanExecute.
        /// </summary>
        protected override void OnPropertyChanged(System.ComponentModel.PropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
            _preferencesService.ScannerName = ScannerName;
            _preferencesService.AutonomousModeEnabled = AutonomousModeEnabled;
            _preferencesService.AutonomousModeTimer = AutonomousModeTimer;
            // Rebuilds the whole barcode list from the current flags rather than changing only the
            // flag that changed.
            BarcodePropertiesToPreference();
            RefreshCommandsCanExecute();
        }

        [RelayCommand(CanExecute = nameof(CanLogout))]
        private async Task Logout()
        {
            // Returns early instead of queuing a second reset while other work is running.
            if (IsWorking)
            {
                return;
            }

            IsWorking = true;
            await _tokenUtility.Reset();
            IsWorking = false;
        }

        /// <summary>
        /// Disables Logout while IsWorking is set; RefreshCommandsCanExecute reports changes to the
        /// command on each property notification.
        /// </summary>
        bool CanLogout()
        {
            return !IsWorking;
        }

        void RefreshCommandsCanExecute()
        {
            LogoutCommand.NotifyCanExecuteChanged();
        }

        [RelayCommand]
        private async Task UploadAllLogs()
        {
            await UploadLogs();
        }

        private async Task UploadLogs()
        {
            // Shares the IsWorking guard with Logout, so an upload is skipped while either
            // operation is in progress.
            if (IsWorking)
            {
                return;
            }

            // The flag is set and cleared through the main thread.
            _deviceService.InvokeOnMainThread(() => { IsWorking = true; });

            try
            {
                var deviceName = await _deviceService.GetDeviceName();

                await _miscService.UploadLogs(deviceName);
            }
            catch (Exception e)
            {
                // Any exception from getting the device name or uploading is shown to the user
                // with its message instead of being rethrown.
                await _alertUtility.Display(Resources.Error, e.Message, Resources.OK);
            }
            finally
            {
                _deviceService.InvokeOnMainThread(() => { IsWorking = false; });
            }
        }

        private void BarcodePropertiesToPreference()
        {
            // Appends the symbology name only when its flag is on, so disabled symbologies are
            // left out instead of being stored as false.
            var add = (IList<string> pref, bool active, string code) =>
            {
                if (active)
                {
                    pref.Add(code);
                }
            };

            // Names are added in this fixed order; for example, with only CodeAztec and CodeQrCode
            // on, the stored array is ["Aztec", "QrCode"].
            IList<string> codes = [];

            add(codes, CodeAztec, "Aztec");
            add(codes, CodeCodabar, "Codabar");
            add(codes, CodeCode39, "Code39");
            add(codes, CodeCode93, "Code93");
            add(codes, CodeCode128, "Code128");
            add(codes, CodeDataMatrix, "DataMatrix");
            add(codes, CodeEan8, "Ean8");
            add(codes, CodeEan13, "Ean13");
            add(codes, CodeItf, "Itf");
            add(codes, CodeMaxiCode, "MaxiCode");
            add(codes, CodePdf417, "Pdf417");
            add(codes, CodeQrCode, "QrCode");
            add(codes, CodeRss14, "Rss14");
            add(codes, CodeRssExpanded, "RssExpanded");
            add(codes, CodeUpcA, "UpcA");
            add(codes, CodeUpcE, "UpcE");
            add(codes, CodeUpcEanExtension, "UpcEanExtension");
            add(codes, CodeMsi, "Msi");
            add(codes, CodePlessey, "Plessey");
            add(codes, CodeImb, "Imb");
            add(codes, CodePharmaCode, "PharmaCode");
            
            // Replaces the whole stored array, so a symbology name not listed above is not kept.
            _preferencesService.SupportedBarCodes = codes.ToArray();
        }

        private void BarcodePreferenceToProperties(INullablePreferencesService preferencesService)
        {
            // The array is read once into a local, so the write-backs raised by the assignments
            // below, which replace SupportedBarCodes, do not change what the later checks see.
            var preferences = preferencesService.SupportedBarCodes;

            // Each flag is true only if its name is present; these strings must match the ones
            // written in BarcodePropertiesToPreference or the flag will load as off.
            CodeAztec = preferences.Contains("Aztec");
            CodeCodabar = preferences.Contains("Codabar");
            CodeCode39 = preferences.Contains("Code39");
            CodeCode93 = preferences.Contains("Code93");
            CodeCode128 = preferences.Contains("Code128");
            CodeDataMatrix = preferences.Contains("DataMatrix");
            CodeEan8 = preferences.Contains("Ean8");
            CodeEan13 = preferences.Contains("Ean13");
            CodeItf = preferences.Contains("Itf");
            CodeMaxiCode = preferences.Contains("MaxiCode");
            CodePdf417 = preferences.Contains("Pdf417");
            CodeQrCode = preferences.Contains("QrCode");
            CodeRss14 = preferences.Contains("Rss14");
            CodeRssExpanded = preferences.Contains("RssExpanded");
            CodeUpcA = preferences.Contains("UpcA");
            CodeUpcE = preferences.Contains("UpcE");
            CodeUpcEanExtension = preferences.Contains("UpcEanExtension");
            CodeMsi = preferences.Contains("Msi");
            CodePlessey = preferences.Contains("Plessey");
            CodeImb = preferences.Contains("Imb");
            CodePharmaCode = preferences.Contains("PharmaCode");
        }
    }
}
