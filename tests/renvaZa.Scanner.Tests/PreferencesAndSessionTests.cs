/*
 * Covers the preferences page and the session as the app sees them. Preferences set through their
 * view model are read back, and they then decide which barcode format the camera takes, the
 * location the server records for a scan, and the return to scanning without a tap. Further tests
 * cover log upload with the server running and stopped, logout clearing what was stored, token
 * refresh after a 401, and the sled and counts after sleep and resume. Tests reach the server's
 * Store through its service provider, to read what a scan left there or to make a scan directly.
 */
using Maui.Stubs.Host;
using Microsoft.Extensions.DependencyInjection;
using renvaZa.Scanner.DTO;
using renvaZa.Scanner.MobileApp.Devices;
using renvaZa.Scanner.MobileApp.Model;
using renvaZa.Scanner.MobileApp.Services;
using renvaZa.Scanner.MobileApp.ViewModels;
using renvaZa.Scanner.MobileApp.ViewModels.EventsView;
using renvaZa.Scanner.MobileApp.ViewModels.ScanView;
using renvaZa.Scanner.MobileApp.Views;
using TuxedoServer;
using Xunit;
using ZXing.Net.Maui;

namespace renvaZa.Scanner.Tests;

/// <summary>Preferences, log upload, log out (jobs 11) and the session: token refresh, sleep and resume (job 12).</summary>
public class PreferencesAndSessionTests
{
    static async Task<PreferencesViewModel> OpenPreferences()
    {
        // Runs the command on the events page's view model, so the events page must be the current
        // page; the view model returned is then read from the page that was opened.
        await AppSession.Run(AppSession.Vm<EventsViewModel>(), nameof(EventsViewModel.PreferencesCommand));
        return AppSession.Vm<PreferencesViewModel>();
    }

    [Fact]
    public async Task Preferences_are_kept_and_used_by_the_camera_the_scans_and_the_autonomous_mode()
    {
        await using var session = await AppSession.Start();
        await AppSession.Login();
        var preferences = await OpenPreferences();
        preferences.ScannerName = "Porte-Nord";
        preferences.AutonomousModeEnabled = true;
        preferences.AutonomousModeTimer = 2;
        preferences.CodeQrCode = false;
        // The page is left and opened again, so the values are read back from what was kept and
        // not from the view model that was just edited.
        Assert.True(Host.Back());

        var again = await OpenPreferences();
        // CodeCode128 was never touched, so it stays on while QR codes are off.
        Assert.Equal(("Porte-Nord", true, 2, false, true),
            (again.ScannerName, again.AutonomousModeEnabled, again.AutonomousModeTimer, again.CodeQrCode, again.CodeCode128));
        Assert.True(Host.Back());
        var scan = await AppSession.OpenScanPage("show-jazz");

        // With QR codes off, the camera's QR read is not taken, while the same code read as
        // Code128 is taken.
        Assert.False(Host.Camera("3001", BarcodeFormat.QrCode));
        Assert.True(Host.Camera("3001", BarcodeFormat.Code128));
        var store = session.Server.Services.GetRequiredService<Store>();
        // The scan reaches the server on its own schedule, so the store is polled until the ticket
        // has one activity; that activity's location must be the scanner name.
        await AppSession.Until(() => store.ScanList(new() { ShowIds = ["show-jazz"], SearchString = "3001" }).Single().Activity.Length == 1);
        Assert.Equal("Porte-Nord", store.ScanList(new() { ShowIds = ["show-jazz"], SearchString = "3001" }).Single().Activity[0].Location);
        // The device view hides while the result shows and comes back by itself within 5000 ms,
        // which leaves room for the 2-second timer.
        await AppSession.Until(() => !scan.IsDeviceViewVisible);
        await AppSession.Until(() => scan.IsDeviceViewVisible, 5000);
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public async Task Uploaded_logs_go_to_the_server_and_older_ones_are_deleted_a_failed_upload_keeps_them(bool serverUp)
    {
        // A new temporary folder on each run, so the count of files on the server's side sees only
        // this test's uploads.
        var serverLogs = Path.Combine(Path.GetTempPath(), "renvaza-tests-logs-" + Guid.NewGuid().ToString("N"));
        await using var session = await AppSession.Start("--logsFolder", serverLogs);
        await AppSession.Login();
        var folder = session.App.Services.GetRequiredService<LoggerConfigurations>().BaseLogFolder;
        var older = Path.Combine(folder, "scanner-log20000101.txt");
        File.WriteAllText(older, "an older day\n");
        // Setting the write time back a day makes this file older than today's log, which is why
        // it is deleted after a successful upload.
        File.SetLastWriteTimeUtc(older, DateTime.UtcNow.AddDays(-1));
        var files = Directory.GetFiles(folder);
        Assert.True(files.Length > 1);
        var preferences = await OpenPreferences();
        // Stopping the server before the upload makes the upload fail.
        if (!serverUp) await session.Server.StopAsync();

        await AppSession.Run(preferences, nameof(PreferencesViewModel.UploadAllLogsCommand));

        // The day's log, which the app still writes to, is sent but kept.
        Assert.Equal(serverUp ? files.Except([older]) : files, files.Where(File.Exists));
        // With the server up, every file arrives, including today's log; with the server stopped,
        // nothing arrives.
        Assert.Equal(serverUp ? files.Length : 0,
            Directory.Exists(serverLogs) ? Directory.GetFiles(serverLogs, "*", SearchOption.AllDirectories).Length : 0);
        File.Delete(older);
        if (serverUp) Directory.Delete(serverLogs, true);
    }

    [Theory]
    [InlineData(true, "scan1234")]
    [InlineData(false, null)]
    public async Task Logout_returns_to_login_with_the_configuration_and_token_cleared(bool savePassword, string? password)
    {
        await using var session = await AppSession.Start();
        // The choice is made before login; after logout, the password field is filled again only
        // when the password was saved.
        AppSession.Vm<LoginViewModel>().SavePassword = savePassword;
        await AppSession.Login();
        var preferences = await OpenPreferences();

        await AppSession.Run(preferences, nameof(PreferencesViewModel.LogoutCommand));

        await Host.WaitForPage<LoginView>();
        var stored = session.App.Services.GetRequiredService<INullablePreferencesService>();
        // The API address, both Firebase settings and the id token are all cleared.
        Assert.Equal((null, null, null, null),
            (stored.ApiUrl, stored.FirebaseApiKey, stored.FirebaseAuthDomain, await stored.GetIdToken()));
        Assert.Equal(password, AppSession.Vm<LoginViewModel>().Password);
    }

    [Fact]
    public async Task A_call_answered_401_refreshes_the_token_and_is_retried()
    {
        // Tokens live 3 seconds, so the token from login soon expires.
        await using var session = await AppSession.Start("--tokenLifetimeSeconds", "3");
        var events = (EventsViewModel)(await AppSession.Login()).BindingContext!;
        var preferences = session.App.Services.GetRequiredService<IPreferencesService>();
        var store = session.Server.Services.GetRequiredService<Store>();
        var token = await preferences.GetIdToken();
        // Waits until the server no longer accepts the login token, so the refresh below is
        // answered 401.
        await AppSession.Until(() => store.Check(token) is null);

        await AppSession.Run(events, nameof(EventsViewModel.RefreshCommand));

        // All four shows load, the stored token is now one the server accepts, and no alert was
        // raised: the 401 was met by a new token and a retry.
        Assert.Equal(4, events.Events.Count);
        Assert.NotNull(store.Check(await preferences.GetIdToken()));
        Assert.Empty(Host.PendingAlerts);
    }

    [Fact]
    public async Task After_sleep_and_resume_on_the_scan_page_the_counts_and_the_sled_come_back()
    {
        await using var session = await AppSession.Start();
        await AppSession.Login();
        var scan = await AppSession.OpenScanPage("show-jazz");
        var counts = AppSession.Header(scan);
        // Waits for the first summary, two tickets sold, so the header holds counts before the app
        // sleeps.
        await AppSession.Until(() => counts.TicketsSoldCount == 2);
        var sled = session.App.Services.GetRequiredService<IQuantumScanner>();

        Host.Sleep();
        Assert.False(sled.IsConnected);
        // Another scanner lets 3002 in while the app sleeps (no summary reaches it).
        session.Server.Services.GetRequiredService<Store>().Perform(
            new() { ShowIds = ["show-jazz"], ScanHashCode = Store.Hash("3002"), Direction = VMScanDirection.In }, "scan");
        // Leaves the app asleep for a moment before it resumes.
        await Task.Delay(500);
        Host.Resume();

        Assert.True(sled.IsConnected);
        // The scanned count can reach 1 only through a fresh count after resume, since the scan
        // was made while the app slept.
        await AppSession.Until(() => counts.TicketsScannedCount == 1);
    }
}
