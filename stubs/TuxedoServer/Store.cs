// Stand-in for the remote side of renvaZa Scanner: the data and state behind the configuration host, Firebase
// (sign-in tokens, Realtime Database tree) and the Tuxedo scanner API (shows, tickets, scans), read from data.json.
using System.Collections.Concurrent;
using System.Security.Cryptography;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.Json.Serialization;
using renvaZa.Scanner.DTO;
using renvaZa.Scanner.DTO.Requests.Scan;
using renvaZa.Scanner.DTO.Requests.ScanList;
using renvaZa.Scanner.DTO.Requests.Show;
using renvaZa.Tuxedo.Model.Legacy;
using renvaZa.Tuxedo.Model.Legacy.Firebase;
using renvaZa.Tuxedo.Model.Legacy.Firebase.Contact;

namespace TuxedoServer;

/// <summary>
/// Holds the server's state in memory: Store.Load reads the records below from a JSON file, and the
/// constructor fills in ids for contact entries and tickets, expands each show's bulk block into
/// numbered tickets and stores every ticket under its MD5 hash while keeping the clear code beside
/// it for search. Id tokens expire after a set lifetime, while refresh tokens are kept with no
/// expiry, both in concurrent dictionaries, and Tree rebuilds the database view from the loaded
/// data on each call. Scan, let-in, list and summary calls share one lock over the per-show scan
/// lists, change the live scan objects and answer with JSON round-trip copies of them.
/// </summary>
public sealed record PrefixData(string ApiKey, string ProjectId, string? MessagingSenderId, string? StorageBucket);
public sealed record ScannerData(string Version, string? Path, bool FilterByChannel);
public sealed record UserData(string Uid, string Username, string? Email, string Password, bool Active, bool Deleted, Permissions? Permissions);
public sealed record BulkData(string Prefix, int Count, string Section, string? Row);
public sealed record ShowData(string Id, string Name, int Day, string Time, int Capacity, bool ModeTable, string[]? Sections,
    VMShowScanTicket[]? Tickets, BulkData? Bulk);
public sealed record ContactData(string Id, string? Firstname, string? Lastname, string? Enterprise,
    ContactAddress[]? Addresses, ContactPhone[]? Phones, ContactEmail[]? Emails);
public sealed record Data(Dictionary<string, PrefixData> Prefixes, Dictionary<string, ScannerData> Scanners, int TokenLifetimeSeconds,
    UserData[] Users, ShowData[] Shows, ContactData[]? Contacts);

public sealed record Session(string Uid, DateTime Expires, bool Tuxedo);

/// <summary>The answer of a scan call, and the show whose state it changed (to tell the hub's listeners), if any.</summary>
public sealed record ScanOutcome(PerformScanActivityResult Result, string? ShowId);

public sealed class Store
{
    /// <summary>How the server writes JSON: web defaults (camelCase), enums as numbers, "$type" first for VMShowScan.</summary>
    public static readonly JsonSerializerOptions Json = new(JsonSerializerDefaults.Web) { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
    static readonly JsonSerializerOptions DataJson = new(JsonSerializerDefaults.Web)
    { Converters = { new JsonStringEnumConverter(JsonNamingPolicy.CamelCase) }, ReadCommentHandling = JsonCommentHandling.Skip };

    public Data Data { get; }
    public int TokenLifetime { get; }
    public string LogsFolder { get; }
    readonly ConcurrentDictionary<string, Session> _tokens = new();
    readonly ConcurrentDictionary<string, string> _refreshTokens = new();
    readonly object _gate = new();
    readonly Dictionary<string, List<(VMShowScan Scan, string Code)>> _scans = new(); // per show, code in clear

    public Store(Data data, int? tokenLifetime, string logsFolder)
    {
        Data = data;
        TokenLifetime = tokenLifetime ?? (data.TokenLifetimeSeconds > 0 ? data.TokenLifetimeSeconds : 3600);
        LogsFolder = logsFolder;
        foreach (var c in data.Contacts ?? [])
        {
            foreach (var (a, i) in (c.Addresses ?? []).Select((a, i) => (a, i))) { a.IdContact = c.Id; a.Id ??= $"{c.Id}-address{i + 1}"; }
            foreach (var (p, i) in (c.Phones ?? []).Select((p, i) => (p, i))) { p.IdContact = c.Id; p.Id ??= $"{c.Id}-phone{i + 1}"; }
            foreach (var (e, i) in (c.Emails ?? []).Select((e, i) => (e, i))) { e.IdContact = c.Id; e.Id ??= $"{c.Id}-email{i + 1}"; }
        }
        var created = DateTime.UtcNow;
        foreach (var show in data.Shows)
        {
            var list = _scans[show.Id] = new();
            var bulk = show.Bulk is { } b
                ? Enumerable.Range(1, b.Count).Select(i => new VMShowScanTicket
                    { Code = $"{b.Prefix}{i:000}", Section = b.Section, Row = b.Row ?? "", Seat = i.ToString() })
                : [];
            foreach (var t in (show.Tickets ?? []).Concat(bulk))
            {
                var code = t.Code;
                t.Id ??= $"{show.Id}-{code}";
                t.ShowID = show.Id;
                t.Code = Hash(code);
                t.IsValid = string.IsNullOrEmpty(t.InvalidReason);
                t.SeatSection ??= t.Section;
                t.IdReservation ??= t.ReservationNo;
                t.CreationDate = t.ModificationDate = created;
                t.Activity = [];
                list.Add((t, code));
            }
        }
    }

    public static Store Load(string path, int? tokenLifetime, string logsFolder) =>
        new(JsonSerializer.Deserialize<Data>(File.ReadAllText(path), DataJson)!, tokenLifetime, logsFolder);

    /// <summary>The scan hash of a code: upper-hex MD5 of its UTF-8 bytes, as renvaZa.Infrastructure's StringExtensions.MD5.</summary>
    public static string Hash(string code) => Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(code)));

    // ---- tokens (Firebase id tokens and Tuxedo tokens alike; opaque, kept in memory) ----

    public string Issue(string uid, bool tuxedo)
    {
        // Tokens here are random hex behind a "tux." or "fb." prefix and mean something only to
        // this in-memory table, unlike real Firebase ID tokens, which are signed JWTs a client can
        // decode for their claims and expiry.
        var token = (tuxedo ? "tux." : "fb.") + Convert.ToHexString(RandomNumberGenerator.GetBytes(24)).ToLowerInvariant();
        _tokens[token] = new Session(uid, DateTime.UtcNow.AddSeconds(TokenLifetime), tuxedo);
        return token;
    }

    public string IssueRefresh(string uid)
    {
        var token = "rt." + Convert.ToHexString(RandomNumberGenerator.GetBytes(24)).ToLowerInvariant();
        _refreshTokens[token] = uid;
        return token;
    }

    public string? UidOfRefresh(string? refreshToken) =>
        refreshToken is not null && _refreshTokens.TryGetValue(refreshToken, out var uid) ? uid : null;

    public Session? Check(string? token) =>
        !string.IsNullOrEmpty(token) && _tokens.TryGetValue(token, out var s) && s.Expires > DateTime.UtcNow ? s : null;

    /// <summary>Firebase's email/password sign-in: the user, or the error Firebase answers.</summary>
    public (UserData? User, string? Error) SignIn(string? email, string? password)
    {
        var user = Data.Users.FirstOrDefault(u => string.Equals(EmailOf(u), email?.Trim(), StringComparison.OrdinalIgnoreCase));
        if (user is null) return (null, "EMAIL_NOT_FOUND");
        return user.Password == password ? (user, null) : (null, "INVALID_PASSWORD");
    }

    public static string EmailOf(UserData u) => u.Email ?? u.Username.ToLowerInvariant() + "@users.example";

    // ---- Realtime Database tree ----

    /// <summary>The database as Firebase would hold it; the scanner url is the server's own address.</summary>
    public JsonObject Tree(string baseUrl)
    {
        static JsonObject Map<T>(IEnumerable<T> items, Func<T, string> key, Func<T, object> value) =>
            new(items.Select(i => { var v = value(i); return KeyValuePair.Create(key(i), JsonSerializer.SerializeToNode(v, v.GetType(), Json)); }));
        var contacts = Data.Contacts ?? [];
        return new JsonObject
        {
            ["application"] = new JsonObject
            {
                ["configuration"] = new JsonObject
                {
                    ["scanners"] = Map(Data.Scanners, s => s.Key, s => new ScannerConfiguration
                    { Id = s.Key, Version = s.Value.Version, FilterByChannel = s.Value.FilterByChannel, Url = baseUrl + s.Value.Path }),
                    ["users"] = Map(Data.Users, u => u.Uid, u => JsonSerializer.SerializeToNode(new User
                    { UserName = u.Username, Active = u.Active, Deleted = u.Deleted, Permissions = u.Permissions ?? new() }, Json)!
                        .AsObject().Pipe(o => { o["id"] = u.Uid; o["uid"] = u.Uid; })),
                },
                ["contacts"] = new JsonObject
                {
                    ["contacts"] = Map(contacts, c => c.Id, c => new Contact
                    { Id = c.Id, Firstname = c.Firstname, Lastname = c.Lastname, Enterprise = c.Enterprise }),
                    ["contacts_address"] = Map(contacts.SelectMany(c => c.Addresses ?? []), a => a.Id, a => a),
                    ["contacts_phones"] = Map(contacts.SelectMany(c => c.Phones ?? []), p => p.Id, p => p),
                    ["contacts_emails"] = Map(contacts.SelectMany(c => c.Emails ?? []), e => e.Id, e => e),
                },
            },
        };
    }

    // ---- shows ----

    public static VMShow ToShow(ShowData s) => new()
    {
        Id = s.Id, Name = s.Name, Capacity = s.Capacity, ModeTable = s.ModeTable, ExternalId = s.Id,
        Date = DateTime.SpecifyKind(DateTime.Today.AddDays(s.Day), DateTimeKind.Local)
            .Add(TimeSpan.Parse(string.IsNullOrEmpty(s.Time) ? "20:00" : s.Time)).ToUniversalTime(),
    };

    public VMShow[] Search(ShowSearchRequest request)
    {
        var today = DateTime.Today;
        var shows = Data.Shows.Select(ToShow).Where(s => (request.Filter, s.Date.ToLocalTime()) switch
        {
            (ShowSearchRequestFilter.TodayOnly, var d) => d.Date == today,
            (ShowSearchRequestFilter.FutureOnly, var d) => d >= today,
            (ShowSearchRequestFilter.ThisWeek, var d) => d >= today && d < today.AddDays(7),
            _ => true,
        });
        var order = request.Order ?? new();
        var sorted = order.Field == ShowSearchRequestOrderField.Title
            ? shows.OrderBy(s => s.Name, StringComparer.CurrentCultureIgnoreCase).ThenBy(s => s.Date)
            : shows.OrderBy(s => s.Date).ThenBy(s => s.Name, StringComparer.CurrentCultureIgnoreCase);
        var result = sorted.ToArray();
        if (order.Direction == ShowSearchRequestOrderDirection.Descending) Array.Reverse(result);
        return result;
    }

    public VMShow[] ByIds(string[]? ids) =>
        (ids ?? []).Select(id => Data.Shows.FirstOrDefault(s => s.Id == id)).OfType<ShowData>().Select(ToShow).ToArray();

    public string[] Sections(string[]? ids) => ByIds(ids).SelectMany(s =>
    {
        var data = Data.Shows.First(d => d.Id == s.Id);
        return (data.Sections ?? []).Concat(_scans[s.Id].Select(e => SectionOf(e.Scan)).OfType<string>());
    }).Where(s => s.Length > 0).Distinct().Order(StringComparer.CurrentCultureIgnoreCase).ToArray();

    static string? SectionOf(VMShowScan scan) => scan switch { VMShowScanTicket t => t.Section, VMShowScanLetIn l => l.Section, _ => null };

    // ---- scans ----

    /// <summary>v2.1/Scan (mode "scan"), v2.1/Scan/letin ("letin") and v2.1/Scan/letout ("letout").</summary>
    public ScanOutcome Perform(PerformScanActivityRequest r, string mode)
    {
        lock (_gate)
        {
            var scan = Find(r.ShowIds, r.ScanHashCode);
            if (scan is null) return Refuse(null, new() { ScanNotFound = true });
            var bypass = r.BypassValidity == true;
            var outward = mode == "letout" || (mode == "scan" && r.Direction == VMScanDirection.Out);
            if (outward)
                return scan.IsIn() ? Record(scan, VMScanDirection.Out, r.ScannerName, false) : Refuse(scan, new() { AlreadyOut = true });
            if (!scan.IsValid && !bypass) return Refuse(scan, new() { TicketIsInvalid = true });
            if (mode == "scan")
            {
                if (!string.IsNullOrEmpty(r.Section) && SectionOf(scan) != r.Section) return Refuse(scan, new() { WrongSection = true });
                if (scan.IsIn()) return Refuse(scan, new() { AlreadyIn = true });
                if (scan is VMShowScanTicket { PriceCategoryRestrictions.Length: > 0 }) return Refuse(scan, new() { HasRestrictions = true });
            }
            return Record(scan, VMScanDirection.In, r.ScannerName, bypass && !scan.IsValid);
        }
    }

    /// <summary>v2.1/Scan/createletin: a let-in for a code the show doesn't know (or a let-in of the known one).</summary>
    public ScanOutcome CreateLetIn(CreateLetInRequest r)
    {
        lock (_gate)
        {
            if (string.IsNullOrEmpty(r.ScanCode) || r.ShowId is null || !_scans.TryGetValue(r.ShowId, out var list))
                return Refuse(null, new() { ScanNotFound = true });
            var scan = Find([r.ShowId], Hash(r.ScanCode));
            if (scan is null)
            {
                scan = new VMShowScanLetIn
                {
                    Id = $"{r.ShowId}-letin-{list.Count + 1}", ShowID = r.ShowId, Code = Hash(r.ScanCode), IsValid = true,
                    Section = r.Section, CreationDate = DateTime.UtcNow, ModificationDate = DateTime.UtcNow, Activity = [],
                };
                list.Add((scan, r.ScanCode));
            }
            else if (scan.IsIn()) return Refuse(scan, new() { AlreadyIn = true });
            return Record(scan, VMScanDirection.In, r.ScannerName, false);
        }
    }

    VMShowScan? Find(string[]? showIds, string? hash) => (showIds ?? [])
        .SelectMany(id => _scans.TryGetValue(id, out var l) ? l : [])
        .Select(e => e.Scan).FirstOrDefault(s => string.Equals(s.Code, hash, StringComparison.OrdinalIgnoreCase));

    static ScanOutcome Refuse(VMShowScan? scan, PerformScanActivityResultReasons reasons) =>
        new(new PerformScanActivityResult { Valid = false, Scan = scan is null ? null! : Copy(scan), Reasons = reasons }, null);

    static ScanOutcome Record(VMShowScan scan, VMScanDirection direction, string? scanner, bool validityBypassed)
    {
        var now = DateTime.UtcNow;
        scan.Activity = [.. scan.Activity, new VMScanActivity(now, direction, scanner ?? "", null!, validityBypassed)];
        if (direction == VMScanDirection.In) scan.InCounter++; else scan.OutCounter++;
        scan.ModificationDate = now;
        return new(new PerformScanActivityResult { Valid = true, Scan = Copy(scan) }, scan.ShowID);
    }

    /// <summary>A snapshot of a scan, so answers never share the live object.</summary>
    public static VMShowScan Copy(VMShowScan scan) =>
        JsonSerializer.Deserialize<VMShowScan>(JsonSerializer.Serialize(scan, Json), Json)!;

    public VMShowScanTicket[] ScanList(SearchRequest r)
    {
        lock (_gate)
        {
            var text = r.SearchString?.Trim();
            var size = r.PageSize > 0 ? r.PageSize : 10;
            return (r.ShowIds ?? []).SelectMany(id => _scans.TryGetValue(id, out var l) ? l : [])
                .Where(e => e.Scan is VMShowScanTicket && (!r.OnlyValid || e.Scan.IsValid))
                .Where(e => string.IsNullOrEmpty(text) || e.Code.Contains(text, StringComparison.OrdinalIgnoreCase)
                    || e.Scan.Code.Equals(text, StringComparison.OrdinalIgnoreCase)
                    || (((VMShowScanTicket)e.Scan).CustomerName?.Contains(text, StringComparison.CurrentCultureIgnoreCase) ?? false)
                    || (((VMShowScanTicket)e.Scan).ReservationNo?.Contains(text, StringComparison.OrdinalIgnoreCase) ?? false))
                .Skip(Math.Max(0, r.PageNumber) * size).Take(size)
                .Select(e => (VMShowScanTicket)Copy(e.Scan)).ToArray();
        }
    }

    /// <summary>Sold (valid tickets) and scanned (tickets and let-ins inside) for a show, with the detail per section.</summary>
    public VMShowScanSummary Summary(string showId)
    {
        lock (_gate)
        {
            var scans = _scans.TryGetValue(showId, out var l) ? l.Select(e => e.Scan).ToArray() : [];
            bool Sold(VMShowScan s) => s is VMShowScanTicket && s.IsValid;
            return new VMShowScanSummary
            {
                ShowId = showId,
                Total = scans.Count(Sold),
                TotalScanned = scans.Count(s => s.IsIn()),
                Detail = scans.GroupBy(SectionOf).Where(g => !string.IsNullOrEmpty(g.Key))
                    .Select(g => new VMShowScanSummaryDetail { Section = g.Key!, Total = g.Count(Sold), TotalScanned = g.Count(s => s.IsIn()) })
                    .ToArray(),
            };
        }
    }
}

static class Extensions
{
    public static T Pipe<T>(this T value, Action<T> action) { action(value); return value; }
}
