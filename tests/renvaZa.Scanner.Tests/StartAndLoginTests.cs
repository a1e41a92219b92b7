using Maui.Stubs.Host;
using renvaZa.Scanner.MobileApp;
using renvaZa.Scanner.MobileApp.Properties;
using renvaZa.Scanner.MobileApp.Services;
using renvaZa.Scanner.MobileApp.ViewModels;
using renvaZa.Scanner.MobileApp.ViewModels.EventsView;
using renvaZa.Scanner.MobileApp.Views;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

namespace renvaZa.Scanner.Tests;

public class StartAndLoginTests
{
    [Fact]
    public async Task Start_shows_the_login_page()
    {
        await using var session = await AppSession.Start();

        var login = Assert.IsType<LoginView>(Host.CurrentPage);
        Assert.IsType<LoginViewModel>(login.BindingContext);
    }

    [Fact]
    public async Task Login_reaches_the_events_page_with_the_api_url_and_token_stored()
    {
        await using var session = await AppSession.Start();

        await AppSession.Login();

        var preferences = session.App.Services.GetRequiredService<IPreferencesService>();
        Assert.Equal(session.ServerUrl + "/api/", preferences.ApiUrl);
        Assert.False(string.IsNullOrEmpty(await preferences.GetIdToken()));
    }

    /// <summary>What a server that streams its JSON (chunked) answers: no Content-Length.</summary>
    sealed class Streamed : DelegatingHandler
    {
        protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            var response = await base.SendAsync(request, cancellationToken);
            // Dropping Content-Length makes the app read the body without knowing its size, as
            // with a chunked answer.
            response.Content.Headers.ContentLength = null;
            return response;
        }
    }

    [Fact]
    public async Task Login_and_the_events_read_answers_that_carry_no_content_length()
    {
        // The handler is added to every HttpClient the app builds, so the login and the events
        // read both go through it.
        await using var session = await AppSession.StartWith(app =>
            app.Services.ConfigureHttpClientDefaults(http => http.AddHttpMessageHandler(() => new Streamed())));

        var events = (EventsViewModel)(await AppSession.Login()).BindingContext!;

        Assert.Equal(4, events.Events.Count);
    }

    [Fact]
    public async Task A_remembered_password_comes_back_on_the_next_start()
    {
        await using var session = await AppSession.Start();
        AppSession.Vm<LoginViewModel>().SavePassword = true;
        await AppSession.Login();
        // The window is destroyed and the app disposed as on a real close. The new app built by
        // CreateMauiApp can then only get the password from what was persisted.
        Host.Raise(WindowEvent.Destroying);
        session.App.Dispose();

        using var restarted = MauiProgram.CreateMauiApp(null);
        Host.Start(restarted);

        var login = AppSession.Vm<LoginViewModel>();
        Assert.Equal(("demo", "scanner", true, "scan1234"), (login.UrlPrefix, login.Username, login.SavePassword, login.Password));
    }

    [Theory]
    [InlineData("scanner", "wrong", nameof(Resources.LoginErrorMessage))]
    [InlineData("vendeur", "vente1234", nameof(Resources.InsufficientPermissions))]
    [InlineData("ancien", "ancien1234", nameof(Resources.InsufficientPermissions))]
    public async Task A_refused_login_shows_why_and_stays_on_the_login_page(string username, string password, string message)
    {
        await using var session = await AppSession.Start();
        var login = AppSession.Vm<LoginViewModel>();
        login.UrlPrefix = "demo";
        login.Username = username;
        // Login stays disabled until a password is entered.
        Assert.False(login.LoginCommand.CanExecute(null));
        login.Password = password;

        // The command is not awaited yet, because it waits on the alert until it is answered.
        var running = AppSession.Run(login, nameof(LoginViewModel.LoginCommand));
        var alert = await Host.NextAlert();
        alert.Answer(false);
        await running;

        // The alert text must equal the named resource string, so each refusal maps to its own
        // message.
        Assert.Equal(Resources.ResourceManager.GetString(message), alert.Message);
        Assert.IsType<LoginView>(Host.CurrentPage);
    }

    [Fact]
    public async Task An_unknown_prefix_is_a_login_error()
    {
        await using var session = await AppSession.Start();

        var login = AppSession.Vm<LoginViewModel>();
        login.UrlPrefix = "nowhere";
        login.Username = "scanner";
        login.Password = "scan1234";
        var running = AppSession.Run(login, nameof(LoginViewModel.LoginCommand));
        var alert = await Host.NextAlert(5000); // a 404 is not retried
        alert.Answer(false);
        await running;

        Assert.Equal(Resources.LoginErrorMessage, alert.Message);
    }
}
