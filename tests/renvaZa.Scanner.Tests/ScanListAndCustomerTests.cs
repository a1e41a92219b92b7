/*
 * Drives the scanner app end to end through its view models against the server that
 * AppSession.Start brings up. Each test starts a session, logs in, opens the scan page for
 * show-gala and moves to the scan list. From there it searches, pages, toggles a ticket in and
 * out, or opens a customer's details. OpenScanList must follow AppSession.Start, and OpenCustomer
 * needs a search that matches exactly one row. TapPhone swaps Host.Output only for the handler
 * call, so it can collect what the phone tap prints.
 */
using System.Net.Http.Headers;
using System.Net.Http.Json;
using System.Reflection;
using Maui.Stubs.Host;
using Microsoft.Extensions.DependencyInjection;
using renvaZa.Infrastructure;
using renvaZa.Scanner.DTO.Requests.Scan;
using renvaZa.Scanner.MobileApp.Services;
using renvaZa.Scanner.MobileApp.ViewModels;
using renvaZa.Scanner.MobileApp.ViewModels.EventsView;
using renvaZa.Scanner.MobileApp.ViewModels.ScanListView;
using renvaZa.Scanner.MobileApp.ViewModels.ScanView;
using renvaZa.Scanner.MobileApp.Views;
using Xunit;

namespace renvaZa.Scanner.Tests;

public class ScanListAndCustomerTests
{
    /// <summary>Logs in, picks show-gala and "All sections", waits for the header's counts, then the scan page's ScanListCommand.</summary>
    private static async Task<ScanListViewModel> OpenScanList()
    {
        await AppSession.Login();
        var scan = await AppSession.OpenScanPage("show-gala");
        var header = AppSession.Header(scan);
        await AppSession.Until(() => header.TicketsSoldCount > 0); // as a person sees the counts before leaving the page
        await AppSession.Run(scan, nameof(ScanViewModel.ScanListCommand));
        await Host.WaitForPage<ScanListView>();
        var list = AppSession.Vm<ScanListViewModel>();
        // Waits for a first page with rows and no load in progress, so the counts read by the
        // tests come from a settled list.
        await AppSession.Until(() => list.List.Count > 0 && !list.IsWorking);
        return list;
    }

    private static async Task Search(ScanListViewModel list, string text)
    {
        // The text is set before the command runs so that the command searches for it.
        list.SearchText = text;
        await AppSession.Run(list, nameof(ScanListViewModel.SearchCommand));
    }

    private static async Task<CustomerInformationsViewModel> OpenCustomer(ScanListViewModel list, string code)
    {
        await Search(list, code);
        // Single throws unless the search matched exactly one row, so the code passed in must
        // identify a single ticket.
        list.SelectedItem = list.List.Single();
        await AppSession.Run(list, nameof(ScanListViewModel.SelectCommand));
        await Host.WaitForPage<CustomerInformationsView>();
        var customer = AppSession.Vm<CustomerInformationsViewModel>();
        // Either outcome ends the wait: the contact lookup failed, or the contact's details were
        // filled in.
        await AppSession.Until(() => customer.ContactNotFound || customer.City != null);
        return customer;
    }

    /// <summary>A tap on the phone label: the handler its TapGestureRecognizer names (Tapped="PhoneLabel_Tapped").</summary>
    private static List<string> TapPhone()
    {
        var printed = new List<string>();
        var output = Host.Output;
        // Printed lines go to the local list. The finally block puts the previous sink back even
        // if the handler throws, so later output is not captured.
        Host.Output = printed.Add;
        try
        {
            // The handler is non-public, so it is reached by reflection with the page as sender.
            // If the name stops matching, the null-forgiving lookup fails at Invoke.
            typeof(CustomerInformationsView).GetMethod("PhoneLabel_Tapped", BindingFlags.Instance | BindingFlags.NonPublic)!
                .Invoke(Host.CurrentPage, [Host.CurrentPage, EventArgs.Empty]);
        }
        finally
        {
            Host.Output = output;
        }
        return printed;
    }

    [Fact]
    public async Task The_scan_list_opens_on_its_first_page_and_finds_a_ticket_by_code()
    {
        await using var session = await AppSession.Start();
        var list = await OpenScanList();

        // The first page holds 20 rows, all for the same show.
        Assert.Equal(20, list.List.Count);
        Assert.All(list.List, row => Assert.Equal("Gala d'ouverture", row.Title1));

        await Search(list, "2005");

        Assert.Equal("Balcon C 5", Assert.Single(list.List).SubTitle1);
    }

    [Theory]
    [InlineData("Tremblay", 2)]
    [InlineData("personne", 0)]
    public async Task Paging_appends_until_the_last_page_and_a_search_starts_again(string text, int found)
    {
        await using var session = await AppSession.Start();
        var list = await OpenScanList();
        var first = list.List.ToArray();

        await AppSession.Run(list, nameof(ScanListViewModel.IncrementalLoadCommand));

        // One incremental load grows the list from 20 to 31 rows, so the second page adds 11. The
        // next assert shows the first 20 rows are kept in order rather than replaced.
        Assert.Equal(31, list.List.Count);
        Assert.Equal(first, list.List.Take(20));

        await Search(list, text);

        // A search replaces the paged rows with its matches, and IsEmpty is true only when there
        // are none.
        Assert.Equal(found, list.List.Count);
        Assert.Equal(found == 0, list.IsEmpty);
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public async Task A_row_follows_its_ticket_going_in_and_out_from_this_scanner_or_another(bool anotherScanner)
    {
        await using var session = await AppSession.Start();
        var list = await OpenScanList();
        await Search(list, "2010");

        // The other scanner posts a let-in for the same ticket directly to the server under its
        // own scanner name, using the app's stored id token as bearer. The row must still pick up
        // the change.
        if (anotherScanner)
        {
            using var http = new HttpClient();
            var preferences = session.App.Services.GetRequiredService<IPreferencesService>();
            http.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", await preferences.GetIdToken());
            var request = new PerformScanActivityRequest { ShowIds = ["show-gala"], ScanHashCode = "2010".MD5(), ScannerName = "porte-2" };
            (await http.PostAsJsonAsync(session.ServerUrl + "/api/v2.1/Scan/letin", request)).EnsureSuccessStatusCode();
        }
        else
        {
            await AppSession.Run(list.List.Single(), nameof(ScanListItemViewModel.ScanInOrOutCommand));
        }
        // Both paths must end with the row showing the ticket as in.
        await AppSession.Until(() => list.List.Single().VMShowScanTicket.IsIn());

        // A second tap on the same row takes the ticket back out.
        await AppSession.Run(list.List.Single(), nameof(ScanListItemViewModel.ScanInOrOutCommand));
        await AppSession.Until(() => !list.List.Single().VMShowScanTicket.IsIn());
        Assert.Equal("\uDB80\uDD31", list.List.Single().CheckboxIcon);
    }

    [Fact]
    public async Task A_customer_shows_the_default_phone_and_address_of_the_contact_and_dials_it()
    {
        await using var session = await AppSession.Start();
        var customer = await OpenCustomer(await OpenScanList(), "1001");

        Assert.Equal("Tremblay Marie", customer.ContactName);
        Assert.Equal("514-555-0199 #22", customer.Phone);
        Assert.Equal("123 rue Saint-Denis app. 4", customer.Address);
        Assert.Equal("Montréal", customer.City);
        // The phone shows as "514-555-0199 #22", but only "514-555-0199" is dialed, so the part
        // from " #" on is left out of the call.
        Assert.Equal(["[phone] dialing 514-555-0199"], TapPhone());
    }

    [Fact]
    public async Task A_ticket_without_a_contact_shows_spectator_not_found_and_dials_nothing()
    {
        await using var session = await AppSession.Start();
        var customer = await OpenCustomer(await OpenScanList(), "1003");

        Assert.True(customer.ContactNotFound);
        // With no contact there is no number, so the tap prints nothing.
        Assert.Empty(TapPhone());
    }
}
