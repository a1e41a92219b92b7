// Stand-in for the remote side of renvaZa Scanner: one ASP.NET Core server on 127.0.0.1 that replaces the configuration
// host (/app/{prefix}.app.json), Firebase sign-in (/identitytoolkit, /securetoken) and Realtime Database REST reads
// (/db/{prefix}/{path}.json), the Tuxedo scanner API (/api/v2..., /api/v2.1/Scan...) and its SignalR hub (/api/v2/signalr).
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.Json.Serialization;
using Microsoft.AspNetCore.SignalR;
using renvaZa.Scanner.DTO.Requests.JwtAccount;
using renvaZa.Scanner.DTO.Requests.Scan;
using renvaZa.Scanner.DTO.Requests.ScanList;
using renvaZa.Scanner.DTO.Requests.Show;
using renvaZa.Tuxedo.Model.Legacy;

namespace TuxedoServer;

public static class Program
{
    public static async Task Main(string[] args)
    {
        var app = await StartAsync(args);
        Console.WriteLine($"TuxedoServer listening on {string.Join(", ", app.Urls)}");
        await app.WaitForShutdownAsync();
    }

    /// <summary>Builds and starts the server. Settings (command line, e.g. "--urls http://127.0.0.1:0"):
    /// urls (default http://127.0.0.1:5080), data (default data.json beside the assembly),
    /// tokenLifetimeSeconds (overrides the data file), logsFolder (default: temp folder/TuxedoServer/logs).</summary>
    public static async Task<WebApplication> StartAsync(string[] args)
    {
        var builder = WebApplication.CreateBuilder(new WebApplicationOptions
        {
            Args = args, ContentRootPath = AppContext.BaseDirectory, ApplicationName = typeof(Program).Assembly.GetName().Name,
        });
        var config = builder.Configuration;
        if (string.IsNullOrEmpty(config["urls"])) builder.WebHost.UseUrls("http://127.0.0.1:5080");
        builder.Logging.SetMinimumLevel(LogLevel.Warning);
        var store = Store.Load(config["data"] ?? Path.Combine(AppContext.BaseDirectory, "data.json"),
            int.TryParse(config["tokenLifetimeSeconds"], out var lifetime) ? lifetime : null,
            config["logsFolder"] ?? Path.Combine(Path.GetTempPath(), "TuxedoServer", "logs"));
        builder.Services.AddSingleton(store);
        builder.Services.AddSignalR();
        builder.Services.ConfigureHttpJsonOptions(o => o.SerializerOptions.Converters.Add(new JsonStringEnumConverter()));

        var app = builder.Build();
        app.UseWebSockets();
        // Everything under /db and /api needs a valid token (sign-in or Tuxedo), as Bearer, ?auth= or ?access_token=.
        app.Use(async (ctx, next) =>
        {
            var path = ctx.Request.Path;
            if ((path.StartsWithSegments("/db") || path.StartsWithSegments("/api")) && Authenticate(ctx.Request, store) is null)
            {
                await Json(new { error = "Unauthorized request." }, 401).ExecuteAsync(ctx);
                return;
            }
            await next();
        });

        app.MapGet("/app/{file}", (HttpRequest req, string file) =>
            file.EndsWith(".app.json") && store.Data.Prefixes.TryGetValue(file[..^".app.json".Length], out var p)
                ? Json(new TuxedoFirebaseConfig
                {
                    ApiKey = p.ApiKey, ProjectId = p.ProjectId, MessagingSenderId = p.MessagingSenderId, StorageBucket = p.StorageBucket,
                    AuthDomain = BaseUrl(req), DatabaseURL = $"{BaseUrl(req)}/db/{file[..^".app.json".Length]}",
                })
                : Json(new { error = "Not found" }, 404));

        MapFirebaseAuth(app, store);

        app.MapGet("/db/{prefix}/{**path}", (HttpRequest req, string prefix, string? path) =>
        {
            if (!store.Data.Prefixes.ContainsKey(prefix) || path is null || !path.EndsWith(".json")) return Json(new { error = "Not found" }, 404);
            JsonNode? node = store.Tree(BaseUrl(req));
            foreach (var segment in path[..^".json".Length].Split('/', StringSplitOptions.RemoveEmptyEntries))
                node = node is JsonObject o && o.TryGetPropertyValue(Uri.UnescapeDataString(segment), out var child) ? child : null;
            if (req.Query["orderBy"].FirstOrDefault() is { } orderBy)
            {
                try
                {
                    var key = JsonNode.Parse(orderBy)!.GetValue<string>();
                    var equalTo = req.Query["equalTo"].FirstOrDefault() is { } e ? JsonNode.Parse(e) : null;
                    // Realtime Database REST sorts by the orderBy key and also honours $key,
                    // $value, nested child paths, startAt, endAt and limitToFirst/limitToLast.
                    // Here orderBy only turns on filtering by equalTo against a direct child named
                    // by the key. Every other query parameter is ignored, and the kept entries
                    // stay in their stored order.
                    node = new JsonObject((node as JsonObject ?? []).Where(kv => equalTo is null
                            || JsonNode.DeepEquals((kv.Value as JsonObject)?[key], equalTo))
                        .Select(kv => KeyValuePair.Create(kv.Key, kv.Value?.DeepClone())));
                }
                catch (Exception ex) when (ex is JsonException or InvalidOperationException)
                {
                    return Json(new { error = "orderBy and equalTo must be valid JSON" }, 400);
                }
            }
            return Results.Text(node?.ToJsonString(Store.Json) ?? "null", "application/json", Encoding.UTF8);
        });

        var api = app.MapGroup("/api");
        api.MapGet("v2/JwtAccount/login", (HttpRequest req) =>
        {
            var uid = Authenticate(req, store)!.Uid;
            return Json(new LoginResponse
            {
                IdToken = store.Issue(uid, tuxedo: true), RefreshToken = store.IssueRefresh(uid),
                ExpiresIn = store.TokenLifetime.ToString(), IsNewUser = false,
            });
        });
        api.MapPost("v2/Show/search", (ShowSearchRequest r) => Json(store.Search(r)));
        api.MapPost("v2/Show", (GetByIdsRequest r) => Json(store.ByIds(r.ShowIds)));
        api.MapPost("v2/Show/sections", (GetSectionForShowsRequest r) => Json(store.Sections(r.ShowIds)));
        api.MapPost("v2.1/Scan", (PerformScanActivityRequest r, IHubContext<ScannerHub> hub) => Answer(store.Perform(r, "scan"), store, hub));
        api.MapPost("v2.1/Scan/letin", (PerformScanActivityRequest r, IHubContext<ScannerHub> hub) => Answer(store.Perform(r, "letin"), store, hub));
        api.MapPost("v2.1/Scan/letout", (PerformScanActivityRequest r, IHubContext<ScannerHub> hub) => Answer(store.Perform(r, "letout"), store, hub));
        api.MapPost("v2.1/Scan/createletin", (CreateLetInRequest r, IHubContext<ScannerHub> hub) => Answer(store.CreateLetIn(r), store, hub));
        api.MapPost("v2/ScanList", (SearchRequest r) => Json(store.ScanList(r)));
        api.MapPost("v2/Account/logs", async (HttpRequest req) =>
        {
            if (!req.HasFormContentType || (await req.ReadFormAsync()) is not { Files: var files } form || files["file"] is not { } file)
                return Json(new { error = "multipart form with a 'file' expected" }, 400);
            static string Safe(string? name) => string.Concat((name ?? "").Where(c => char.IsLetterOrDigit(c) || c is '-' or '_' or '.')).Trim('.');
            var folder = Path.Combine(store.LogsFolder, Safe(form["deviceName"]) is { Length: > 0 } d ? d : "unknown-device");
            Directory.CreateDirectory(folder);
            var target = Path.Combine(folder, Safe(Path.GetFileName(file.FileName)) is { Length: > 0 } n ? n : "log.txt");
            await using (var stream = File.Create(target)) await file.CopyToAsync(stream);
            return Json(new { file = Path.GetFileName(target), size = file.Length, deviceName = form["deviceName"].ToString(), scannerName = form["scannerName"].ToString() });
        });
        api.MapHub<ScannerHub>("v2/signalr");

        await app.StartAsync();
        return app;
    }

    /// <summary>Firebase Auth REST (identitytoolkit sign-in, securetoken refresh), as the Firebase.Auth stand-in calls it.</summary>
    static void MapFirebaseAuth(WebApplication app, Store store)
    {
        static IResult Error(string message) =>
            Json(new { error = new { code = 400, message, errors = new[] { new { message, domain = "global", reason = "invalid" } } } }, 400);
        PrefixData? Project(HttpRequest req) => store.Data.Prefixes.Values.FirstOrDefault(p => p.ApiKey == req.Query["key"]);

        app.MapPost("/identitytoolkit/v1/accounts:signInWithPassword", (HttpRequest req, SignInBody body) =>
        {
            if (Project(req) is null) return Error("API key not valid. Please pass a valid API key.");
            var (user, error) = store.SignIn(body.Email, body.Password);
            if (user is null) return Error(error!);
            return Json(new
            {
                kind = "identitytoolkit#VerifyPasswordResponse", localId = user.Uid, email = Store.EmailOf(user), displayName = "",
                idToken = store.Issue(user.Uid, tuxedo: false), registered = true, refreshToken = store.IssueRefresh(user.Uid),
                expiresIn = store.TokenLifetime.ToString(),
            });
        });
        app.MapPost("/securetoken/v1/token", async (HttpRequest req) =>
        {
            if (Project(req) is not { } project) return Error("API key not valid. Please pass a valid API key.");
            var refresh = req.HasFormContentType ? (await req.ReadFormAsync())["refresh_token"].ToString()
                : (await req.ReadFromJsonAsync<JsonObject>())?["refresh_token"]?.GetValue<string>();
            if (store.UidOfRefresh(refresh) is not { } uid) return Error("INVALID_REFRESH_TOKEN");
            var idToken = store.Issue(uid, tuxedo: false);
            return Json(new
            {
                access_token = idToken, expires_in = store.TokenLifetime.ToString(), token_type = "Bearer", refresh_token = refresh,
                id_token = idToken, user_id = uid, project_id = project.ProjectId,
            });
        });
    }

    /// <summary>A scan answer; after a change, the show's summary and the scan go to the hub's listeners.</summary>
    static async Task<IResult> Answer(ScanOutcome outcome, Store store, IHubContext<ScannerHub> hub)
    {
        if (outcome.ShowId is { } showId)
        {
            await hub.Clients.Group(ScannerHub.SummaryGroup(showId)).SendAsync("ReceiveShowScanSummary", store.Summary(showId));
            await hub.Clients.Group(ScannerHub.ActivityGroup(showId))
                .SendAsync("SendScan", JsonSerializer.SerializeToElement(outcome.Result.Scan, Store.Json));
        }
        return Json(outcome.Result);
    }

    static Session? Authenticate(HttpRequest req, Store store)
    {
        var header = req.Headers.Authorization.ToString();
        return store.Check(header.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase) ? header[7..].Trim() : null)
            ?? store.Check(req.Query["auth"].FirstOrDefault())
            ?? store.Check(req.Query["access_token"].FirstOrDefault());
    }

    static string BaseUrl(HttpRequest req) => $"{req.Scheme}://{req.Host}";

    /// <summary>JSON written whole (so it carries Content-Length), camelCase, "$type" first on scans.</summary>
    static IResult Json(object value, int status = 200) =>
        Results.Text(JsonSerializer.Serialize(value, value.GetType(), Store.Json), "application/json", Encoding.UTF8, status);
}

public sealed record SignInBody(string? Email, string? Password, bool ReturnSecureToken);

/// <summary>The Tuxedo SignalR hub: per-show groups for scan summaries and scan activities.</summary>
public sealed class ScannerHub(Store store) : Hub
{
    public static string SummaryGroup(string showId) => "summary:" + showId;
    public static string ActivityGroup(string showId) => "activities:" + showId;

    public async Task ListenToShowSummary(string showId)
    {
        await Groups.AddToGroupAsync(Context.ConnectionId, SummaryGroup(showId));
        await Clients.Caller.SendAsync("ReceiveShowScanSummary", store.Summary(showId));
    }

    public Task UnlistenToShowSummary(string showId) => Groups.RemoveFromGroupAsync(Context.ConnectionId, SummaryGroup(showId));
    public Task ListenToScanActivities(string showId) => Groups.AddToGroupAsync(Context.ConnectionId, ActivityGroup(showId));
    public Task UnlistenToScanActivities(string showId) => Groups.RemoveFromGroupAsync(Context.ConnectionId, ActivityGroup(showId));
}
