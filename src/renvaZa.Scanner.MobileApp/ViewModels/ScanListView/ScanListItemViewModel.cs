/*
 * View model for one ticket row in a scan list. The constructor copies show and ticket details
 * into observable display properties once, and the generated command scans the ticket out if it is
 * in, or in otherwise, through the scan service, then broadcasts the returned scan through the
 * messenger. IsSendingActivity stays true while the call runs, and failures are logged and shown
 * as alerts. CurrentlyScanningSection should be set before the command runs, because it is passed
 * to the service.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using renvaZa.Infrastructure;
using renvaZa.Scanner.DTO;
using renvaZa.Scanner.DTO.Requests.Scan;
using renvaZa.Scanner.MobileApp.Services;
using renvaZa.Scanner.MobileApp.Utilities;
using renvaZa.Scanner.MobileApp.Properties;
using Microsoft.Maui.Graphics;

namespace renvaZa.Scanner.MobileApp.ViewModels.ScanListView;

public partial class ScanListItemViewModel : BaseViewModel<ScanListItemViewModel>
{
    [ObservableProperty]
    private string _title1;

    [ObservableProperty]
    private string _title2;

    [ObservableProperty]
    private string _subTitle1;

    [ObservableProperty]
    private string _subTitle2;

    [ObservableProperty]
    private string _checkboxIcon;

    [ObservableProperty]
    private bool _isSendingActivity;

    [ObservableProperty]
    private Color _presenceColor;
    
    [ObservableProperty]
    private bool _showTitleIsVisible;

    private readonly IAlertUtility _alertUtility;
    private readonly ILogService _logService;
    private readonly IMessenger _messenger;
    private readonly IResourceUtilities _resourceUtilities;
    private readonly IScanService _scanService;
    private readonly VMShow _show;
    private readonly VMShowScanTicket _eventTicket;


    public ScanListItemViewModel(
        IAlertUtility alertUtility,
        ILogService logService,
        IMessenger messenger,
        IResourceUtilities resourceUtilities,
        IScanService scanService,
        VMShow show,
        VMShowScanTicket eventTicket,
        bool showTitle)
    {
        _alertUtility = alertUtility.NotNull(nameof(alertUtility));
        _eventTicket = eventTicket.NotNull(nameof(eventTicket));
        _logService = logService.NotNull(nameof(logService));
        _messenger = messenger.NotNull(nameof(messenger));
        _resourceUtilities = resourceUtilities.NotNull(nameof(resourceUtilities));
        _scanService = scanService.NotNull(nameof(scanService));
        _show = show.NotNull(nameof(show));

        // Called only after every field is assigned, since it reads _show and _eventTicket;
        // nothing else here calls it again after a scan.
        UpdateUI();

        ShowTitleIsVisible = showTitle;
    }

    /// <summary>
    /// Generates ScanInOrOutCommand, which awaits this method.
    /// </summary>
    [RelayCommand]
    private async Task ScanInOrOut()
    {
        IsSendingActivity = true;
        try
        {
            PerformScanActivityResult? result = null;
            // The ticket's current state picks the opposite activity; the in call also passes
            // false as its last argument.
            if (_eventTicket.IsIn())
            {
                result = await _scanService.PerformOutActivity(
                    new[] { _eventTicket.ShowID },
                    _eventTicket.Code,
                    CurrentlyScanningSection);
            }
            else
            {
                result = await _scanService.PerformInActivity(
                    new[] { _eventTicket.ShowID },
                    _eventTicket.Code,
                    CurrentlyScanningSection,
                    false);
            }

            // A null result sends nothing; otherwise the Scan object goes to recipients registered
            // for its type.
            if (result != null)
            {
                _messenger.Send(result.Scan);
            }
        }
        catch (HttpRequestException ex)
        {
            // Network failures show a fixed unreachable message, while any other exception shows
            // its own message.
            _logService.Error(ex, ex.Message);
            
            await _alertUtility.Display(
                Resources.Error,
                Resources.NetworkIsUnreachable,
                Resources.OK);
        }
        catch (Exception e)
        {
            _logService.Error(e, e.Message);
            
            await _alertUtility.Display(
                Resources.Error,
                e.Message,
                Resources.OK);
        }
        finally
        {
            // Runs after success or failure, so the busy flag is always cleared.
            IsSendingActivity = false;
        }
    }
    
    private void UpdateUI()
    {
        Title1 = _show.Name;
        Title2 = _eventTicket.CustomerName;
        // Trim drops only outer spaces left by empty parts: an empty SeatLevel with section B, row
        // 4, seat 12 gives "B 4 12", but empty inner parts still leave double spaces.
        SubTitle1 = $"{_eventTicket.SeatLevel} {_eventTicket.SeatSection} {_eventTicket.Row} {_eventTicket.Seat}".Trim();
        // With the "#" prefix the text is never empty; Trim affects only trailing whitespace from
        // ReservationNo.
        SubTitle2 = $"#{_eventTicket.ReservationNo}".Trim();
        CheckboxIcon = _eventTicket.IsIn() ? "\uDB80\uDD32" : "\uDB80\uDD31";
        // A null Activity makes the comparison false, giving light gray; any recorded activity
        // gives green, even when the ticket is out.
        PresenceColor = _eventTicket.Activity?.Length > 0 ? _resourceUtilities.Colors.DarkGreen : _resourceUtilities.Colors.VeryLightGray;
    }

    public VMShowScanTicket VMShowScanTicket => _eventTicket;
    public string CurrentlyScanningSection { get; set; }
}
