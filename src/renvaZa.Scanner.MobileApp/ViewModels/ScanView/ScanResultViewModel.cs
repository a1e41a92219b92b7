/*
 * Turns one scan result into the result screen's display state and sends the user's chosen action
 * onward. The constructor computes, once, the background color, status texts, buttons and ticket
 * details, then plays a sound and vibration that match the result. Each command sends a
 * ScanResultActionMessage through the messenger with an action, the result and the scanned code,
 * and leaves the handling to the receiver. The view must call Initialize with an element to start
 * the autonomous countdown and, for invalid results, make that element flash. When the countdown
 * ends, it sends the return-to-scanning message itself.
 */
using renvaZa.Infrastructure;
using renvaZa.Scanner.DTO;
using renvaZa.Scanner.DTO.Requests.Scan;
using renvaZa.Scanner.MobileApp.Model.Messaging;
using renvaZa.Scanner.MobileApp.Services;
using renvaZa.Scanner.MobileApp.Utilities;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using Microsoft.Maui.Layouts;
using System.Diagnostics.CodeAnalysis;
using System.Text.Json;

namespace renvaZa.Scanner.MobileApp.ViewModels.ScanView;

public partial class ScanResultViewModel : BaseViewModel<ScanResultViewModel>, IDisposable
{
  #region Fields

  private readonly IDeviceService _deviceService;
  private readonly IPreferencesService _preferencesService;
  private readonly IResourceUtilities _resourceUtilities;
  /// <summary>
  /// Events the scan was made against; SetTicketInfos reads their ModeTable values and SetButtons
  /// counts their distinct ids.
  /// </summary>
  private readonly VMShow[] _scanningEvents;
  private readonly string _scannedCode;
  private readonly PerformScanActivityResult _result;
  private readonly IMessenger _messagingCenter;
  private readonly ILogService _logService;
  private readonly IBeepUtility _beepUtility;
  private readonly IVibrationUtility _vibrationUtility;
  private Timer? _timer;
  /// <summary>
  /// Seconds left on the countdown. The timer thread decrements it and the main thread reads it.
  /// </summary>
  private int _timerCountdown;
  private bool _disposedValue;

  [ObservableProperty]
  private bool _showCountdownButton;
  #endregion


  #region Constructors

  public ScanResultViewModel(
    IBeepUtility beepUtility,
    IDeviceService deviceService,
    ILogService logService,
    IMessenger messagingCenter,
    IPreferencesService preferencesService,
    IResourceUtilities resourceUtilities,
    IVibrationUtility vibrationUtility,
    PerformScanActivityResult result,
    string scannedCode,
    VMShow[] scanningEvents)
  {
    _beepUtility = beepUtility.NotNull(nameof(beepUtility));
    _deviceService = deviceService.NotNull(nameof(deviceService));
    _logService = logService.NotNull(nameof(logService));
    _messagingCenter = messagingCenter.NotNull(nameof(messagingCenter));
    _preferencesService = preferencesService.NotNull(nameof(preferencesService));
    _resourceUtilities = resourceUtilities.NotNull(nameof(resourceUtilities));
    _result = result.NotNull(nameof(result));
    // The code is checked for blank text, not only null, because it becomes TicketCode and travels
    // with every message.
    _scannedCode = scannedCode.NotNullOrWhiteSpace(nameof(scannedCode));
    _scanningEvents = scanningEvents.NotNull(nameof(scanningEvents));
    _vibrationUtility = vibrationUtility.NotNull(nameof(vibrationUtility));

    // All display state is set here and nowhere else, so the properties below keep these values
    // for the life of the view model.
    UpdateUI();
    BeepAndVibrate();
  }
  #endregion


  #region Relay Commands

  [RelayCommand]
  private void LetIn()
  {
    // The flags are checked in order, and the first true one wins. A result with both
    // TicketIsInvalid and WrongSection sends LetInBypassingValidity. Null reasons, AlreadyIn or
    // HasRestrictions fall through to a plain LetIn.
    var action = _result.Reasons?.ScanNotFound.GetValueOrDefault() == true
      ? ScanResultActionMessageAction.CreateLetIn
      : _result.Reasons?.TicketIsInvalid.GetValueOrDefault() == true
        ? ScanResultActionMessageAction.LetInBypassingValidity
        : _result.Reasons?.WrongSection.GetValueOrDefault() == true
          ? ScanResultActionMessageAction.PerformScanActivityBypassingSection
          : ScanResultActionMessageAction.LetIn;

    _messagingCenter.Send(new ScanResultActionMessage(action, _result, _scannedCode));
  }

  [RelayCommand]
  private void LetOut()
  {
    _messagingCenter.Send(new ScanResultActionMessage(ScanResultActionMessageAction.LetOut, _result, _scannedCode));
  }

  [RelayCommand]
  private void GoBackToScanning()
  {
    _messagingCenter.Send(new ScanResultActionMessage(ScanResultActionMessageAction.GoBackToScanning, _result, _scannedCode));
  }

  [RelayCommand]
  private void StopCountdown()
  {
    ShowCountdownButton = false;
    DisposeTimer();
  }
  #endregion


  #region Properties

  public string? StatusText { get; private set; }
  public string? StatusSubText { get; private set; }
  public string? TicketSection { get; private set; }
  public string? TicketSeat { get; private set; }
  public string? TicketSpectatorName { get; private set; }
  public string? TicketCode { get; private set; }

  public bool ShowGoBackToScanningButton { get; private set; }
  public bool ShowLetInButton { get; private set; }
  public bool ShowLetOutButton { get; private set; }

  public string? GoBackToScanningButtonText { get; private set; }
  public Style? GoBackToScanningButtonStyle { get; private set; }

  /// <summary>
  /// Let In fills the row by default. Only the AlreadyIn case halves it, so it can share the row
  /// with Let Out, which is always half width.
  /// </summary>
  public FlexBasis LetInButtonBasis { get; private set; } = new FlexBasis(1, true);
  public FlexBasis LetOutButtonBasis { get; private set; } = new FlexBasis(0.5f, true);

  /// <summary>
  /// Black only until SetBackgroundColor overwrites it in the constructor.
  /// </summary>
  public Color BackgroundColor { get; private set; } = Color.FromRgb(0, 0, 0);

  [ObservableProperty]
  [NotNull]
  private string? _stopCountdownButtonText = string.Empty;
  #endregion


  #region Methods

  public void Dispose()
  {
    Dispose(true);
    GC.SuppressFinalize(this);
  }

  /// <summary>
  /// Repeated calls do nothing once _disposedValue is set, and the timer is the only resource
  /// released.
  /// </summary>
  protected virtual void Dispose(bool disposing)
  {
    if (!_disposedValue)
    {
      if (disposing)
      {
        DisposeTimer();
      }
      _disposedValue = true;
    }
  }

  /// <summary>
  /// The flash is started without awaiting, so Initialize returns while the animation is still
  /// running.
  /// </summary>
  public void Initialize(VisualElement visualElement)
  {
    StartTimer();

    if (!_result.Valid)
    {
      _ = Flash(visualElement);
    }
  }

  public async Task Flash(VisualElement visualElement)
  {
    if (visualElement == null)
    {
      return;
    }

    // Each cycle takes 500 ms to fade out, 250 ms to fade in and 500 ms to pause. Ten cycles take
    // about 12.5 seconds.
    for (var i = 0; i < 10; i++)
    {
      await visualElement.FadeTo(0d, 500, Easing.CubicInOut);
      await visualElement.FadeTo(1d, 250, Easing.CubicInOut);
      await Task.Delay(500);
    }
  }

  private void UpdateUI()
  {
    SetBackgroundColor();
    SetStatusText();
    SetButtons();
    SetTicketInfos();
  }

  private void SetBackgroundColor()
  {
    BackgroundColor = GetBackgroundColor();
    // The gray fallback means no known reason flag matched, so the serialized result is logged to
    // show what arrived.
    if (BackgroundColor == _resourceUtilities.Colors.VeryLightGray)
    {
      _logService.Information("Background: {0} result: {1}", BackgroundColor, JsonSerializer.Serialize(_result));
    }
  }

  private void SetTicketInfos()
  {
    // A valid scan that has restrictions returns here, so its ticket fields stay null.
    if (_result.Scan?.IsValid == true && _result.Reasons?.HasRestrictions == true)
    {
      return;
    }

    // The pattern matches only when every event has the same ModeTable value. For example, true
    // and true gives [true], but true and false, or an empty array, leaves the ticket fields
    // unset.
    if (_scanningEvents.Select(s => s.ModeTable).Distinct().ToArray() is [var isModeTable])
    {
      var ticket = _result.Scan as VMShowScanTicket;
      TicketCode = _scannedCode;
      // In table mode only the row is shown. Otherwise the row and seat are joined and trimmed, so
      // a missing seat gives "12" rather than "12 ".
      TicketSeat = isModeTable ? ticket?.Row : $"{ticket?.Row} {ticket?.Seat}".Trim();
      TicketSection = ticket?.SeatSection;
      TicketSpectatorName = ticket?.CustomerName;
    }
  }

  private void SetStatusText()
  {
    StatusText = null;
    StatusSubText = null;

    // Only the most recent activity decides whether the bypassed-validity text replaces the in/out
    // counts.
    var lastActivity = _result.Scan?.Activity.LastOrDefault();
    var ticket = _result.Scan as VMShowScanTicket;
    var validityBypassed = lastActivity?.ValidityBypassed == true;
    var inOutCount = string.Format(Properties.Resources.InOutCount, _result.Scan?.InCounter ?? 0, _result.Scan?.OutCounter ?? 0);

    // Null reasons always get the success text, whether or not the result is valid.
    if (_result.Reasons is null)
    {
      StatusText = Properties.Resources.ScannedSuccessfully;
      if (validityBypassed)
      {
        StatusSubText = Properties.Resources.ValidityBypassed;
      }
      else
      {
        StatusSubText = inOutCount;
      }

      return;
    }

    // The order here matches LetIn and GetBackgroundColor. An AlreadyOut-only result has no branch
    // here, so both texts stay null.
    if (_result.Reasons.ScanNotFound.ToBool())
    {
      StatusText = Properties.Resources.TicketDoesNotExists;
    }
    else if (_result.Reasons.TicketIsInvalid.ToBool())
    {
      StatusText = Properties.Resources.InvalidTicket;
      StatusSubText = GetInvalidReason(_result.Scan);
    }
    else if (_result.Reasons.AlreadyIn.ToBool())
    {
      StatusText = Properties.Resources.IsAlreadyInside;

      if (validityBypassed)
      {
        StatusSubText = Properties.Resources.ValidityBypassed;
      }
      else
      {
        StatusSubText = inOutCount;
      }
    }
    else if (_result.Reasons.WrongSection.ToBool())
    {
      StatusText = Properties.Resources.IsInTheWrongSection;
      // The redirect hint appears only when the ticket names a section.
      StatusSubText = ticket?.Section != null ? string.Format(Properties.Resources.RedirectToSection, ticket.Section) : null;
    }
    else if (_result.Reasons.HasRestrictions.ToBool())
    {
      StatusText = ticket?.PriceCategoryRestrictions;
    }
  }

  private void SetButtons()
  {
    // The countdown button is shown only for valid results in autonomous mode, the same cases in
    // which StartTimer runs a timer.
    ShowCountdownButton = _result.Valid && _preferencesService.AutonomousModeEnabled;

    // The Let In and Let Out flags keep their false defaults here, so only the OK button shows.
    if (_result.Valid || _result.Reasons == null)
    {
      GoBackToScanningButtonText = Properties.Resources.OK;
      GoBackToScanningButtonStyle = _resourceUtilities.Styles.PositiveButton;
      ShowGoBackToScanningButton = true;
    }
    else if (_result.Reasons.TicketIsInvalid.ToBool() || _result.Reasons.ScanNotFound.ToBool())
    {
      GoBackToScanningButtonText = Properties.Resources.DenyAccess;
      GoBackToScanningButtonStyle = _resourceUtilities.Styles.NegativeButton;
      ShowGoBackToScanningButton = true;

      var scanningEventIds = _scanningEvents.Select(s => s.Id).Distinct().ToArray();
      // An unknown code scanned while more than one distinct event is active gets no Let In
      // button, only Deny.
      if (_result.Reasons.ScanNotFound.ToBool() && scanningEventIds.Length > 1)
      {
        ShowLetInButton = false;
      }
      else
      {
        ShowLetInButton = true;
      }
    }
    else if (_result.Reasons.AlreadyIn.ToBool())
    {
      GoBackToScanningButtonText = Properties.Resources.DenyAccess;
      GoBackToScanningButtonStyle = _resourceUtilities.Styles.NegativeButton;
      ShowGoBackToScanningButton = true;

      LetInButtonBasis = new FlexBasis(0.5f, true);
      ShowLetInButton = true;
      ShowLetOutButton = true;
    }
    else if (_result.Reasons.WrongSection.ToBool())
    {
      GoBackToScanningButtonText = Properties.Resources.Redirect;
      // A null style leaves the Redirect button with its default look instead of a positive or
      // negative style.
      GoBackToScanningButtonStyle = null;
      ShowGoBackToScanningButton = true;
      ShowLetInButton = true;
    }
    else if (_result.Reasons.HasRestrictions.ToBool())
    {
      GoBackToScanningButtonText = Properties.Resources.DenyAccess;
      GoBackToScanningButtonStyle = _resourceUtilities.Styles.NegativeButton;
      ShowGoBackToScanningButton = true;

      ShowLetInButton = true;
    }
  }

  private void BeepAndVibrate()
  {
    // The sounds follow the same order as the colors. An invalid result with null reasons gets the
    // error feedback.
    if (_result.Valid)
    {
      Beep(_beepUtility.Info, _vibrationUtility.VibrateSuccess);
    }
    else if (_result.Reasons == null ||
      (_result.Reasons.ScanNotFound.ToBool() ||
       _result.Reasons.TicketIsInvalid.ToBool()))
    {
      Beep(_beepUtility.Error, _vibrationUtility.VibrateError);
    }
    else if (_result.Reasons.AlreadyIn.ToBool() ||
             _result.Reasons.AlreadyOut.ToBool() ||
             _result.Reasons.WrongSection.ToBool())
    {
      Beep(_beepUtility.Warning, _vibrationUtility.VibrateWarning);
    }
    else if (_result.Reasons.HasRestrictions.ToBool())
    {
      Beep(_beepUtility.Restriction, _vibrationUtility.VibrateWarning);
    }
    else
    {
      Beep(_beepUtility.Info, _vibrationUtility.VibrateSuccess);
    }
  }

  private void Beep(Func<Task> beep, Func<Task> andVibrate)
  {
    // The sound and vibration start together and are not awaited, so the constructor does not wait
    // for them.
    _ = beep.Invoke();
    _ = andVibrate.Invoke();
  }

  private string? GetInvalidReason(VMShowScan? eventTicket)
  {
    if (eventTicket?.InvalidReason == null)
    {
      return null;
    }

    // Entries are split on commas, trimmed and uppercased so matching ignores case. For example,
    // "unpaid, Other" becomes UNPAID and OTHER, which gives UnpaidTicket. Cancelled is checked
    // before unpaid, and an unmatched list returns the raw text.
    var splittedReason = eventTicket.InvalidReason
      .Split(',', StringSplitOptions.RemoveEmptyEntries)
      .Select(reason => reason.Trim().ToUpperInvariant());

    if (splittedReason.Any(reason => reason == "Reservation Cancelled".ToUpperInvariant()))
    {
      return Properties.Resources.CancelledTicket;
    }
    else if (splittedReason.Any(reason => reason == "Unpaid".ToUpperInvariant()))
    {
      return Properties.Resources.UnpaidTicket;
    }

    return eventTicket.InvalidReason;
  }

  private Color GetBackgroundColor()
  {
    if (_result.Valid)
    {
      return _resourceUtilities.Colors.DarkGreen;
    }
    else if (_result.Reasons == null)
    {
      return _resourceUtilities.Colors.DarkRed;
    }
    else if (_result.Reasons.ScanNotFound.ToBool())
    {
      return _resourceUtilities.Colors.DarkRed;
    }
    else if (_result.Reasons.TicketIsInvalid.ToBool())
    {
      return _resourceUtilities.Colors.DarkRed;
    }
    else if (_result.Reasons.AlreadyIn.ToBool() ||
             _result.Reasons.AlreadyOut.ToBool() ||
             _result.Reasons.WrongSection.ToBool())
    {
      return _resourceUtilities.Colors.DarkYellow;
    }
    else if (_result.Reasons.HasRestrictions.ToBool())
    {
      return _resourceUtilities.Colors.DarkBlue;
    }

    return _resourceUtilities.Colors.VeryLightGray;
  }

  private void StartTimer()
  {
    // Outside autonomous mode the method returns before touching any existing timer.
    if (!_preferencesService.AutonomousModeEnabled)
    {
      return;
    }

    // Releases an earlier timer, so a second Initialize call cannot leave two timers ticking.
    DisposeTimer();

    if (!_result.Valid)
    {
      return;
    }

    // The setting is treated as a number of seconds. With 5, the text first shows 5. The first
    // tick fires at once and shows 4, and later ticks reach 0 after about four seconds, which
    // returns to scanning.
    _timerCountdown = _preferencesService.AutonomousModeTimer;
    SetCountdownButtonText();
    _timer = new Timer((state) =>
    {
      _timerCountdown--;
      // The decrement runs on the timer thread, while the text update and the stop run on the main
      // thread.
      _deviceService.InvokeOnMainThread(() =>
      {
        SetCountdownButtonText();
        if (_timerCountdown <= 0)
        {
          // The timer is released before the message is sent, so later ticks cannot repeat the
          // return-to-scanning message.
          DisposeTimer();
          GoBackToScanning();
        }
      });
    });
    // The timer is created with no schedule, and this call starts it: due immediately, then every
    // second.
    _ = _timer.Change(TimeSpan.Zero, TimeSpan.FromSeconds(1));
  }

  private void SetCountdownButtonText()
  {
    StopCountdownButtonText = string.Format(Properties.Resources.StopCountdownButtonText, _timerCountdown);
  }

  private void DisposeTimer()
  {
    if (_timer == null)
    {
      return;
    }

    _timer.Dispose();
    // Clearing the field makes later DisposeTimer calls, from StopCountdown, Dispose or
    // StartTimer, do nothing.
    _timer = null;
  }
  #endregion
}
