using System.Windows.Input;
using Maui.Stubs.Host;
using Microsoft.AspNetCore.Builder;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Hosting;
using Microsoft.Maui.Storage;
using renvaZa.Scanner.MobileApp;
using renvaZa.Scanner.MobileApp.ViewModels;
using renvaZa.Scanner.MobileApp.ViewModels.EventsView;
using renvaZa.Scanner.MobileApp.ViewModels.ScanView;
using renvaZa.Scanner.MobileApp.ViewModels.SectionsView;
using renvaZa.Scanner.MobileApp.Views;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace renvaZa.Scanner.Tests;

/// <summary>
/// The server stand-in in-process on a free loopback port, and the app built through MauiProgram.CreateMauiApp and
/// started as the host does: each test drives the app through its pages' view models, as the bound controls would.
/// </summary>
public sealed class AppSession : IAsyncDisposable
{
    private AppSession(WebApplication server, MauiApp app)
    {
        Server = server;
        App = app;
    }

    public WebApplication Server { get; }
    public MauiApp App { get; }
    public string ServerUrl => Server.Urls.Single();

    /// <summary>
    /// Runs the app with its own configure step left out; the server arguments are added after the
    /// fixed URL options.
    /// </summary>
    public static Task<AppSession> Start(params string[] serverArgs) => StartWith(null, serverArgs);

    /// <summary>Start, with <paramref name="configure"/> handed to MauiProgram.CreateMauiApp.</summary>
    public static async Task<AppSession> StartWith(Action<MauiAppBuilder>? configure, params string[] serverArgs)
    {
        // Port 0 lets the OS pick a free loopback port. The address it bound is read back from
        // Urls, which holds exactly one entry here.
        var server = await TuxedoServer.Program.StartAsync(["--urls", "http://127.0.0.1:0", .. serverArgs]);
        // Set before the app is built so the app fetches its configuration from this server; "{0}"
        // is left for the app to fill in.
        Environment.SetEnvironmentVariable("RENVAZA_CONFIGURATION_URL", server.Urls.Single() + "/app/{0}.app.json");
        // Preferences and secure storage are shared by the whole process, so a saved token, sort
        // or password from an earlier test would leak in. That shared state is also why the
        // assembly turns off parallel runs.
        Preferences.Default.Clear();
        SecureStorage.RemoveAll();

        var app = MauiProgram.CreateMauiApp(configure);
        Host.Start(app);
        return new AppSession(server, app);
    }

    /// <summary>
    /// Throws InvalidCastException when the page on screen is not the one the caller expects.
    /// </summary>
    public static T Vm<T>() => (T)Host.CurrentPage!.BindingContext!;

    public static async Task Run(object viewModel, string command, object? parameter = null)
    {
        // Looks the command up by property name, as a binding would. A command that refuses to run
        // fails the test instead of being skipped without notice.
        var cmd = (ICommand)viewModel.GetType().GetProperty(command)!.GetValue(viewModel)!;
        Assert.True(cmd.CanExecute(parameter), $"{command} refused");
        // Async relay commands are awaited, so the caller resumes only after the whole command has
        // run.
        if (cmd is CommunityToolkit.Mvvm.Input.IAsyncRelayCommand asyncCommand)
            await asyncCommand.ExecuteAsync(parameter);
        else
            cmd.Execute(parameter);
    }

    /// <summary>Logs in on the login page and waits for the events page.</summary>
    public static async Task<EventsView> Login(string username = "scanner", string password = "scan1234", string prefix = "demo")
    {
        var login = Vm<LoginViewModel>();
        login.UrlPrefix = prefix;
        login.Username = username;
        login.Password = password;
        await Run(login, nameof(LoginViewModel.LoginCommand));
        var events = await Host.WaitForPage<EventsView>();
        await Until(() => !Busy(events.BindingContext));
        return events;
    }

    /// <summary>From the events page: taps a show, picks the section when the sections page comes, and waits for the scan
    /// page with its device view.</summary>
    public static async Task<ScanViewModel> OpenScanPage(string showId, string section = "All sections")
    {
        // Waits for the list to finish loading, because a selection made while it loads is
        // ignored.
        var events = Vm<EventsViewModel>();
        await Until(() => !Busy(events));
        events.SelectedItem = events.Events.Single(e => e.Id == showId);
        await Run(events, nameof(EventsViewModel.SelectionChangedCommand));
        // A show with several sections goes through the sections page first; otherwise the scan
        // page comes straight away.
        if (Host.CurrentPage is SectionsView)
        {
            var sections = Vm<SectionsViewModel>();
            await Until(() => !sections.IsWorking && sections.Sections.Count > 0);
            await Run(sections, nameof(SectionsViewModel.SelectSectionCommand), section);
        }
        var scan = (ScanViewModel)(await Host.WaitForPage<ScanView>()).BindingContext!;
        // The scan page is ready once its device view has content.
        await Until(() => scan.ScannerDeviceView?.Content != null);
        return scan;
    }

    /// <summary>The scan page's header (its counts and the section it scans).</summary>
    public static CurrentlyScanningViewModel Header(ScanViewModel scan) =>
        (CurrentlyScanningViewModel)scan.CurrentlyScanningContentView!.Content!.BindingContext!;

    /// <summary>A view model still loading or working (its calls to the server not done).</summary>
    public static bool Busy(object? viewModel) =>
        viewModel?.GetType().GetProperty("IsWorking")?.GetValue(viewModel) is true ||
        viewModel?.GetType().GetProperty("IsLoading")?.GetValue(viewModel) is true;

    /// <summary>
    /// Checks the condition every 20 ms. Only the delays are counted, so the default 10000 allows
    /// 500 checks, and the real wait can run longer.
    /// </summary>
    public static async Task Until(Func<bool> condition, int timeoutMs = 10000)
    {
        for (var waited = 0; !condition(); waited += 20)
        {
            Assert.True(waited < timeoutMs, "condition not met in time");
            await Task.Delay(20);
        }
    }

    public async ValueTask DisposeAsync()
    {
        // Lets the current page finish its server calls, for up to 40 s, so none of them runs
        // against a stopped server.
        await Until(() => !Busy(Host.CurrentPage?.BindingContext), 40000);
        if (Shell.Current is { } shell) await shell.GoToAsync("///login");
        // Alerts left open are answered "no" so the code awaiting them can finish before the app
        // is disposed.
        foreach (var alert in Host.PendingAlerts) alert.Answer(false);
        // The app goes first, so nothing calls the server after it stops.
        App.Dispose();
        await Server.StopAsync();
        await Server.DisposeAsync();
    }
}
