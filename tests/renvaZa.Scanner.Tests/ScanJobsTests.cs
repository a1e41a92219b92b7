/*
 * Exercises the scan page on the gala: scanning with the keyboard, the camera or the sled, reading
 * the result view that follows, and the let-in, scan-out and autonomous paths against the server's
 * tickets. A result is picked up by polling the scan view model's result view until a new
 * ScanResultViewModel is there and no scan operation is running. One theory builds result view
 * models straight from the factory, from server answers made in the test. It checks their texts,
 * colour and buttons and the message the let-in button sends. The beep utility is tested alone,
 * over an audio manager that fails once.
 */
#nullable enable
using CommunityToolkit.Mvvm.Messaging;
using Maui.Stubs.Host;
using Microsoft.Extensions.DependencyInjection;
using renvaZa.Scanner.DTO;
using renvaZa.Scanner.DTO.Requests.Scan;
using renvaZa.Scanner.MobileApp.Factories;
using renvaZa.Scanner.MobileApp.Model.Messaging;
using renvaZa.Scanner.MobileApp.Properties;
using renvaZa.Scanner.MobileApp.Services;
using renvaZa.Scanner.MobileApp.Utilities;
using renvaZa.Scanner.MobileApp.Utilities.Implementations;
using renvaZa.Scanner.MobileApp.ViewModels.EventsView;
using renvaZa.Scanner.MobileApp.ViewModels.ScanView;
using renvaZa.Scanner.MobileApp.Views;
using Xunit;

namespace renvaZa.Scanner.Tests;

/// <summary>Jobs 6, 7 and 8: the scan page and its devices, the scan result and its actions, scan-out mode.</summary>
public class ScanJobsTests
{
    /// <summary>Logs in, taps the gala and picks a section: the scan page with its header and device view.</summary>
    static async Task<ScanViewModel> OpenScanPage(string section = "All sections")
    {
        await AppSession.Login();
        return await AppSession.OpenScanPage("show-gala", section);
    }

    /// <summary>The result view shown after <paramref name="previous"/>, once the scan page is no longer working.</summary>
    static async Task<ScanResultViewModel> Result(ScanViewModel scan, ScanResultViewModel? previous = null)
    {
        // Leaving out previous means that after a let-in the wait ends only when the server's new
        // answer replaces the refused one; ScanOperationInProgress being false means the answer
        // has been fully handled.
        await AppSession.Until(() => scan.ScannerResultView!.Content?.BindingContext is ScanResultViewModel r && r != previous && !scan.ScanOperationInProgress);
        return (ScanResultViewModel)scan.ScannerResultView!.Content!.BindingContext!;
    }

    /// <summary>Types a code in the keyboard view (chosen from the toolbar) and returns its result.</summary>
    static async Task<ScanResultViewModel> Type(ScanViewModel scan, string code)
    {
        // Choosing the keyboard replaces the device view's content, so the test waits for a
        // KeyboardScanView before taking its view model.
        await AppSession.Run(scan, nameof(ScanViewModel.UseKeyboardScanCommand));
        await AppSession.Until(() => scan.ScannerDeviceView!.Content is KeyboardScanView);
        var keyboard = (KeyboardScanViewModel)scan.ScannerDeviceView!.Content!.BindingContext!;
        keyboard.SearchText = code;
        await AppSession.Run(keyboard, nameof(KeyboardScanViewModel.SearchCommand));
        return await Result(scan);
    }

    static async Task BackToScanning(ScanViewModel scan, ScanResultViewModel result)
    {
        await AppSession.Run(result, nameof(ScanResultViewModel.GoBackToScanningCommand));
        // Scanning is back only once the device view is visible again and the result view is
        // empty.
        await AppSession.Until(() => scan.IsDeviceViewVisible && scan.ScannerResultView!.Content == null);
    }

    /// <summary>
    /// Maps a key from the test data to its shown text. InOutCount is filled with 1 in and 0 out,
    /// and RedirectToSection with the ticket's section, Balcon. Any other key is looked up, and a
    /// key with no resource, such as the price restriction, is used as it stands.
    /// </summary>
    static string? Text(string? key) => key switch
    {
        null => null,
        nameof(Resources.InOutCount) => string.Format(Resources.InOutCount, 1, 0),
        nameof(Resources.RedirectToSection) => string.Format(Resources.RedirectToSection, "Balcon"),
        _ => Resources.ResourceManager.GetString(key) ?? key,
    };

    /// <summary>
    /// Each row gives a reason, the number of shows, the expected status and sub text, the colour
    /// and style property names, the button text, which buttons show, and the message the let-in
    /// button sends, or null where none is checked. With two shows the not-found row hides the
    /// let-in button, while with one show it offers CreateLetIn.
    /// </summary>
    [Theory]
    [InlineData("valid", 1, "ScannedSuccessfully", "InOutCount", "DarkGreen", "OK", "PositiveButton", false, false, null)]
    [InlineData("notFound", 1, "TicketDoesNotExists", null, "DarkRed", "DenyAccess", "NegativeButton", true, false, ScanResultActionMessageAction.CreateLetIn)]
    [InlineData("notFound", 2, "TicketDoesNotExists", null, "DarkRed", "DenyAccess", "NegativeButton", false, false, null)]
    [InlineData("cancelled", 1, "InvalidTicket", "CancelledTicket", "DarkRed", "DenyAccess", "NegativeButton", true, false, ScanResultActionMessageAction.LetInBypassingValidity)]
    [InlineData("unpaid", 1, "InvalidTicket", "UnpaidTicket", "DarkRed", "DenyAccess", "NegativeButton", true, false, ScanResultActionMessageAction.LetInBypassingValidity)]
    [InlineData("alreadyIn", 1, "IsAlreadyInside", "InOutCount", "DarkYellow", "DenyAccess", "NegativeButton", true, true, ScanResultActionMessageAction.LetIn)]
    [InlineData("wrongSection", 1, "IsInTheWrongSection", "RedirectToSection", "DarkYellow", "Redirect", null, true, false, ScanResultActionMessageAction.PerformScanActivityBypassingSection)]
    [InlineData("restricted", 1, "Carte étudiante", null, "DarkBlue", "DenyAccess", "NegativeButton", true, false, ScanResultActionMessageAction.LetIn)]
    public async Task The_result_text_colour_and_buttons_follow_the_reason(string reason, int shows, string status, string? subText,
        string colour, string goBack, string? goBackStyle, bool letIn, bool letOut, ScanResultActionMessageAction? letInAction)
    {
        await using var session = await AppSession.Start();
        // Cancelled and unpaid tickets build the same answer apart from InvalidReason.
        var invalid = reason is "cancelled" or "unpaid";
        // A not-found answer has no scan, and a valid one has no reasons; the null! marks these
        // fields as left empty.
        var result = new PerformScanActivityResult
        {
            Valid = reason == "valid",
            Scan = reason == "notFound" ? null! : new VMShowScanTicket
            {
                Code = "HASH", InCounter = 1, Activity = [], IsValid = !invalid, Section = "Balcon", PriceCategoryRestrictions = "Carte étudiante",
                InvalidReason = reason == "cancelled" ? "Reservation Cancelled" : reason == "unpaid" ? "Unpaid" : null!,
            },
            Reasons = reason == "valid" ? null! : new PerformScanActivityResultReasons
            {
                ScanNotFound = reason == "notFound", TicketIsInvalid = invalid, AlreadyIn = reason == "alreadyIn",
                WrongSection = reason == "wrongSection", HasRestrictions = reason == "restricted",
            },
        };
        // Builds as many shows as the row asks, named show-1, show-2 and so on.
        var events = Enumerable.Range(1, shows).Select(i => new VMShow { Id = $"show-{i}", Name = "Show" }).ToArray();
        var services = session.App.Services;
        var resources = services.GetRequiredService<IResourceUtilities>();

        var vm = services.GetRequiredService<IViewModelFactory>().CreateScanResultViewModel(events, "CODE", result);

        Assert.Equal((Text(status), Text(subText)), (vm.StatusText, vm.StatusSubText));
        // The colour and style are picked by property name through reflection, so a row can name
        // any property of IResourceColors or IResourceStyles. Assert.Same then checks the style is
        // that exact instance.
        Assert.Equal(typeof(IResourceColors).GetProperty(colour)!.GetValue(resources.Colors), vm.BackgroundColor);
        Assert.Equal(Text(goBack), vm.GoBackToScanningButtonText);
        Assert.Same(goBackStyle is null ? null : typeof(IResourceStyles).GetProperty(goBackStyle)!.GetValue(resources.Styles), vm.GoBackToScanningButtonStyle);
        Assert.Equal((true, letIn, letOut), (vm.ShowGoBackToScanningButton, vm.ShowLetInButton, vm.ShowLetOutButton));
        if (letInAction is null) return;
        var messenger = services.GetRequiredService<IMessenger>();
        // A separate recipient lets the handler be unregistered after one command, leaving the
        // messenger as the app had it.
        var recipient = new object();
        ScanResultActionMessage? sent = null;
        messenger.Register<ScanResultActionMessage>(recipient, (_, m) => sent = m);
        await AppSession.Run(vm, nameof(ScanResultViewModel.LetInCommand));
        messenger.UnregisterAll(recipient);
        Assert.Equal(letInAction, sent?.Action);
    }

    [Theory]
    [InlineData("keyboard")]
    [InlineData("camera")]
    [InlineData("sled")]
    public async Task A_valid_code_from_each_scan_method_reaches_a_green_result_with_a_sound(string method)
    {
        await using var session = await AppSession.Start();
        var scan = await OpenScanPage();
        // The play count is read before scanning, so the assertion below looks for exactly one
        // more sound.
        var plays = Host.Plays;

        var result = method switch
        {
            "keyboard" => await Type(scan, "1001"),
            "camera" => Host.Camera("1001") ? await Result(scan) : null,
            _ => await UseSled(scan),
        };

        Assert.Equal(Resources.ScannedSuccessfully, result!.StatusText);
        Assert.Equal(string.Format(Resources.InOutCount, 1, 0), result.StatusSubText);
        Assert.Equal(session.App.Services.GetRequiredService<IResourceUtilities>().Colors.DarkGreen, result.BackgroundColor);
        // The sound can play after the result is shown, so the count is polled.
        await AppSession.Until(() => Host.Plays == plays + 1);
    }

    [Fact]
    public async Task After_an_error_on_a_scanned_code_the_scanner_comes_back()
    {
        await using var session = await AppSession.Start();
        var scan = await OpenScanPage();
        await AppSession.Run(scan, nameof(ScanViewModel.UseKeyboardScanCommand));
        await AppSession.Until(() => scan.ScannerDeviceView!.Content is KeyboardScanView);
        var keyboard = (KeyboardScanViewModel)scan.ScannerDeviceView!.Content!.BindingContext!;
        keyboard.SearchText = "#"; // no code left once its special characters are removed: the result view refuses it

        // The refusal comes as an alert; it must be answered before the scanner can return.
        await AppSession.Run(keyboard, nameof(KeyboardScanViewModel.SearchCommand));
        (await Host.NextAlert()).Answer(false);

        // A new keyboard view model shows the scanner view was built again, not just left in
        // place.
        await AppSession.Until(() => scan.ScannerDeviceView!.Content is KeyboardScanView { BindingContext: var next } && next != keyboard);
    }

    /// <summary>An audio manager that fails once, as a sound that can't be read yet.</summary>
    sealed class FailsOnce : Plugin.Maui.Audio.IAudioManager
    {
        /// <summary>
        /// Set on the first call, so only the first player fails and later ones come from the real
        /// audio manager.
        /// </summary>
        bool _failed;

        public Plugin.Maui.Audio.IAudioPlayer CreatePlayer(Stream audioStream)
        {
            if (!_failed)
            {
                _failed = true;
                throw new IOException("busy");
            }
            return Plugin.Maui.Audio.AudioManager.Current.CreatePlayer(audioStream);
        }
    }

    [Fact]
    public async Task Sounds_that_failed_to_load_are_loaded_at_the_next_beep()
    {
        // Built over FailsOnce, so loading the error sound fails and Error throws. Warning then
        // plays, showing that a failed load does not stop the next beep.
        var beep = new DefaultBeepUtility(new FailsOnce());
        await Assert.ThrowsAsync<IOException>(beep.Error);
        var plays = Host.Plays;

        await beep.Warning();

        Assert.Equal(plays + 1, Host.Plays);
    }

    static async Task<ScanResultViewModel> UseSled(ScanViewModel scan)
    {
        await AppSession.Run(scan, nameof(ScanViewModel.UseScannerScanCommand));
        await AppSession.Until(() => scan.ScannerDeviceView!.Content is QuantumScanView);
        // The sled must be set up before a read is pushed to it.
        Assert.True(((QuantumScanViewModel)scan.ScannerDeviceView!.Content!.BindingContext!).IsScannerInitialized);
        Assert.True(Host.Sled("1001"));
        return await Result(scan);
    }

    [Fact]
    public async Task The_header_receives_the_summary_and_counts_a_scan()
    {
        await using var session = await AppSession.Start();
        // Picking Parterre lets the test count scans in that section as well as in total; 1002 is
        // expected to be a Parterre ticket.
        var scan = await OpenScanPage("Parterre");
        var header = AppSession.Header(scan);
        // Waits for the first summary, so the baseline counts are the server's and not the
        // starting zeros.
        await AppSession.Until(() => header.TicketsSoldCount > 0);
        var (scanned, inSection) = (header.TicketsScannedCount, header.TicketsScannedInSectionCount);

        await Type(scan, "1002");

        await AppSession.Until(() => header.TicketsScannedCount == scanned + 1 && header.TicketsScannedInSectionCount == inSection + 1);
    }

    [Theory]
    [InlineData("1004", null, nameof(Resources.ValidityBypassed))] // invalid: let in bypassing validity
    [InlineData("1003", "Parterre", "InOut")] // wrong section: let in bypassing the section
    [InlineData("NEW-77", null, "InOut")] // not found: create let-in
    public async Task The_let_in_action_reaches_the_server_and_its_answer_is_shown(string code, string? section, string subText)
    {
        await using var session = await AppSession.Start();
        // Only the wrong-section row scans in Parterre, where 1003 is refused; the other rows scan
        // all sections.
        var scan = await OpenScanPage(section ?? "All sections");
        var refused = await Type(scan, code);
        // The first answer must be a refusal, or the let-in would not be exercised.
        Assert.NotEqual(Resources.ScannedSuccessfully, refused.StatusText);

        await AppSession.Run(refused, nameof(ScanResultViewModel.LetInCommand));

        // Passing refused makes the wait end on the server's answer to the let-in, not on the
        // refusal still shown.
        var result = await Result(scan, refused);
        Assert.Equal(Resources.ScannedSuccessfully, result.StatusText);
        Assert.Equal(subText == "InOut" ? string.Format(Resources.InOutCount, 1, 0) : Resources.ValidityBypassed, result.StatusSubText);
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public async Task Scan_out_mode_asks_first_then_lets_the_scanned_ticket_out(bool confirmed)
    {
        await using var session = await AppSession.Start();
        var scan = await OpenScanPage();
        // Scanning 1001 first puts the ticket inside before scan-out mode is tried.
        await BackToScanning(scan, await Type(scan, "1001"));

        // ScanOut asks for confirmation first, so the command is started without awaiting, the
        // alert is answered, and only then is the command awaited; awaiting first would wait on an
        // alert nobody answers.
        var toggling = AppSession.Run(scan, nameof(ScanViewModel.ScanOutCommand));
        (await Host.NextAlert()).Answer(confirmed);
        await toggling;
        var result = await Type(scan, "1001");

        Assert.Equal(confirmed, scan.ScanOutMode);
        // When confirmed, the second scan lets the ticket out, giving 1 in and 1 out. When
        // refused, the mode stays off and the ticket is already inside, with 1 in and 0 out.
        Assert.Equal(confirmed ? Resources.ScannedSuccessfully : Resources.IsAlreadyInside, result.StatusText);
        Assert.Equal(string.Format(Resources.InOutCount, 1, confirmed ? 1 : 0), result.StatusSubText);
    }

    [Fact]
    public async Task In_autonomous_mode_a_valid_result_goes_back_to_scanning_by_itself()
    {
        await using var session = await AppSession.Start();
        var preferences = session.App.Services.GetRequiredService<IPreferencesService>();
        // Set before the scan page opens, so the page works with a 2-second timer.
        preferences.AutonomousModeEnabled = true;
        preferences.AutonomousModeTimer = 2;
        var scan = await OpenScanPage();

        Assert.True((await Type(scan, "1001")).ShowCountdownButton);

        // No command is run here, so the device view coming back within 5000 ms shows the
        // countdown returned to scanning by itself.
        await AppSession.Until(() => scan.IsDeviceViewVisible && scan.ScannerDeviceView!.Content is KeyboardScanView, 5000);
    }
}
