using Maui.Stubs.Host;
using renvaZa.Scanner.MobileApp.Properties;
using renvaZa.Scanner.MobileApp.Services;
using renvaZa.Scanner.MobileApp.ViewModels;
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
}
