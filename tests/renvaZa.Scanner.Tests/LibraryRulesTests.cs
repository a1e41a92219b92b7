/*
 * Checks small library rules the app relies on, without starting the app or the server. It covers
 * the MD5 string extension, whether a scanned ticket counts as in, JSON round trips that keep a
 * scan result's derived scan type, the debounce wrappers awaiting to the end and passing on
 * errors, and the argument guards.
 */
using System.Text.Json;
using System.Text.Json.Serialization;
using renvaZa.Infrastructure;
using renvaZa.Scanner.DTO;
using renvaZa.Scanner.DTO.Requests.Scan;
using renvaZa.Scanner.MobileApp.Utilities;
using Xunit;

namespace renvaZa.Scanner.Tests;

public class LibraryRulesTests
{
    // The app's own options (MauiProgram.RegisterOtherDependencies)
    private static readonly JsonSerializerOptions AppJson = new()
    {
        Converters = { new JsonStringEnumConverter() },
        PropertyNamingPolicy = JsonNamingPolicy.CamelCase
    };

    [Fact]
    public void MD5_gives_the_upper_hex_hash_the_server_matches()
    {
        // The hash is 32 uppercase hex digits; a lowercase form would not be equal.
        Assert.Equal("900150983CD24FB0D6963F7D28E17F72", "abc".MD5());
    }

    [Fact]
    public void IsIn_follows_the_last_activity()
    {
        // A new ticket with no activity counts as out; after that, only the direction of the last
        // entry decides.
        var scan = new VMShowScanTicket();
        Assert.False(scan.IsIn());
        scan.Activity = [new() { Direction = VMScanDirection.Out }, new() { Direction = VMScanDirection.In }];
        Assert.True(scan.IsIn());
        scan.Activity = [new() { Direction = VMScanDirection.In }, new() { Direction = VMScanDirection.Out }];
        Assert.False(scan.IsIn());
    }

    [Fact]
    public void A_scan_result_keeps_its_scan_type_through_the_app_json()
    {
        var ticket = new PerformScanActivityResult { Valid = true, Scan = new VMShowScanTicket { Code = "T1", Section = "A" } };
        var letIn = new PerformScanActivityResult { Scan = new VMShowScanLetIn { Code = "L1", Section = "B" }, Reasons = new() { AlreadyIn = true } };

        // Written with the web defaults, the scan carries a $type discriminator as its first
        // property, and that is what lets the app's options rebuild the derived type.
        var json = JsonSerializer.Serialize(ticket, JsonSerializerOptions.Web);
        Assert.StartsWith("{\"valid\":true,\"scan\":{\"$type\":\"VMShowScanTicket\"", json);
        var back = JsonSerializer.Deserialize<PerformScanActivityResult>(json, AppJson);
        Assert.Equal("A", Assert.IsType<VMShowScanTicket>(back.Scan).Section);

        // The let-in goes through the app's options both ways, and its reasons are kept along with
        // its type.
        back = JsonSerializer.Deserialize<PerformScanActivityResult>(JsonSerializer.Serialize(letIn, AppJson), AppJson);
        Assert.Equal("B", Assert.IsType<VMShowScanLetIn>(back.Scan).Section);
        Assert.True(back.Reasons.AlreadyIn);
    }

    [Fact]
    public async Task A_debounced_task_is_awaited_to_its_end_and_its_error_reaches_the_caller()
    {
        // Each delegate fails after 50 ms, longer than the 10 ms debounce, so the test passes only
        // if the debounced call waits for the whole task and rethrows its error.
        Func<Task> fails = async () => { await Task.Delay(50); throw new InvalidOperationException(); };
        Func<int, Task> failsWith = async _ => { await Task.Delay(50); throw new InvalidOperationException(); };

        await Assert.ThrowsAsync<InvalidOperationException>(() => fails.Debounce(10)());
        await Assert.ThrowsAsync<InvalidOperationException>(() => failsWith.Debounce(10)(1));
    }

    [Fact]
    public void Argument_checks_refuse_what_the_callers_cannot_use()
    {
        string missing = null;
        // The exception names the caller's variable, here missing, and not the extension's own
        // parameter.
        Assert.Equal("missing", Assert.Throws<ArgumentNullException>(() => missing.NotNull()).ParamName);
        Assert.Throws<ArgumentException>(() => " ".NotNullOrWhiteSpace());
        // A null array and an empty one are both refused with exactly ArgumentException, not with
        // ArgumentNullException for null.
        Assert.Throws<ArgumentException>(() => Array.Empty<string>().NotNullOrEmpty());
        Assert.Throws<ArgumentException>(() => ((string[])null).NotNullOrEmpty());
    }
}
