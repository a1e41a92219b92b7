/*
 * Lets the user type a code into an entry and sends it as the same CodeScannedMessage the camera
 * path uses. Focus clears the text and focuses the entry, the Search command sends non-blank text,
 * and Dispose hides the soft keyboard. ContinuousMode reads and writes the stored scan method
 * preference.
 */
using CommunityToolkit.Maui.Core.Platform;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using renvaZa.Infrastructure;
using renvaZa.Scanner.MobileApp.Model;
using renvaZa.Scanner.MobileApp.Model.Messaging;
using renvaZa.Scanner.MobileApp.Services;
using System;
using System.Threading;

namespace renvaZa.Scanner.MobileApp.ViewModels.ScanView;

public partial class KeyboardScanViewModel : BaseViewModel<KeyboardScanViewModel>, IScanningDeviceViewModel, IDisposable
{
    private readonly IPreferencesService _preferencesService;
      private readonly IMessenger _messagingCenter;
      private readonly ILogService _logService;

    [ObservableProperty] private string _searchText = string.Empty;

    [ObservableProperty] private Entry? _searchCodeEntry;

    public KeyboardScanViewModel(ILogService logService, IMessenger messagingCenter, IPreferencesService preferencesService)
    {
        _logService = logService ?? throw new ArgumentNullException(nameof(logService));
        _messagingCenter = messagingCenter ?? throw new ArgumentNullException(nameof(messagingCenter));
        _preferencesService = preferencesService ?? throw new ArgumentNullException(nameof(preferencesService));
    }

    /// <summary>
    /// No backing field: the value lives in the preference, and setting it raises no
    /// PropertyChanged. Setting false stores Keyboard whatever method was stored before.
    /// </summary>
    public bool ContinuousMode
    {
        get
        {
            return _preferencesService.ScanMethod == ScanMethod.KeyboardContinuous;
        }
        set
        {
            _preferencesService.ScanMethod = value ? ScanMethod.KeyboardContinuous : ScanMethod.Keyboard;
        }
    }

    public void Focus()
    {
        // Cleared first so the next code does not append to the previous one.
        SearchText = string.Empty;
        SearchCodeEntry?.Focus();
    }

    public void Dispose()
    {
        SearchCodeEntry?.HideKeyboardAsync(CancellationToken.None);

        _logService.Information("KeyboardScanViewModel dispose");

    }

    /// <summary>
    /// Generates SearchCommand. Whitespace-only text is ignored; other text is sent untrimmed and
    /// stays in SearchText until Focus clears it.
    /// </summary>
    [RelayCommand]
    private void Search()
    {
        if(string.IsNullOrWhiteSpace(SearchText)) return;
        _logService.Information("Search {text}",SearchText);

        _messagingCenter.Send(new CodeScannedMessage(SearchText));
    }
}
