/*
 * Sends GET, POST and multipart file requests through clients from IHttpClientFactory,
 * authenticating with either a Bearer header or an auth query parameter. Every request goes
 * through SendHttpRequestWithRetries, which turns non-success statuses into HttpRequestException
 * and retries Unauthorized and transient failures with a growing delay. On Unauthorized it first
 * refreshes the token through ITokenUtility. Delegates rebuild the request message on each
 * attempt, because each message is disposed after it is sent.
 */
namespace renvaZa.Scanner.MobileApp.Utilities;

using renvaZa.Scanner.MobileApp.Services;
using System.Net;
using System.Net.Http.Json;
using System.Text.Json;
using System.Threading.Tasks;
using System.Web;

public class TuxedoScannerHttpUtility : ITuxedoScannerHttpUtility
{
    private readonly IHttpClientFactory _httpClientFactory;

    private readonly JsonSerializerOptions _jsonSerializerOptions;

    private readonly ITokenUtility _tokenUtility;

    private readonly ILogService _logger;

    private readonly IPreferencesService _preferencesService;

    public TuxedoScannerHttpUtility(
        IPreferencesService preferencesService,
        IHttpClientFactory httpClientFactory,
        ITokenUtility tokenUtility,
        JsonSerializerOptions jsonSerializerOptions,
        ILogService logger)
    {
        _httpClientFactory = httpClientFactory.NotNull();
        _jsonSerializerOptions = jsonSerializerOptions.NotNull();
        _tokenUtility = tokenUtility.NotNull();
        _logger = logger.NotNull();

        _preferencesService = preferencesService.NotNull();
    }

    public async Task<R?> GetAuthInQuery<R>(string requestUri)
        where R : class
    {
        requestUri.NotNullOrWhiteSpace();
        // Only absolute URLs are accepted; a relative one throws FormatException instead of being
        // resolved.
        if (!Uri.TryCreate(requestUri, UriKind.Absolute, out var uri))
        {
            throw new FormatException(nameof(requestUri));
        }

        return await GetAuthInQuery<R>(uri);
    }

    public async Task<R?> GetAuthInQuery<R>(Uri requestUri)
        where R : class
    {
        requestUri.NotNull();

        return await SendHttpRequest<R>(
            async (providedToken) =>
            {
                // The auth parameter is rewritten only when the URL has one and either it is empty
                // or a refreshed token was supplied after a 401. A URL ending in "auth=" gets the
                // stored ID token on the first try and the new token on an Unauthorized retry,
                // while a URL without an auth parameter is sent unchanged.
                var dict = System.Web.HttpUtility.ParseQueryString(requestUri.Query);
                if (dict["auth"] is not null && (providedToken is not null || string.IsNullOrEmpty(dict["auth"])))
                {
                    var token = providedToken ?? await _preferencesService.GetIdToken();
                    dict["auth"] = token;

                    var uriBuilder = new UriBuilder(requestUri);
                    uriBuilder.Query = dict.ToString();
                    // Reassigning the captured requestUri makes later retries start from the URL
                    // that already carries a token, which is then replaced only when a refreshed
                    // token is supplied.
                    requestUri = uriBuilder.Uri;
                }

                return new HttpRequestMessage(HttpMethod.Get, requestUri);
            },
            async (httpClient, request) =>
            {
                // Each attempt gets its own 20-second timeout; a timeout surfaces as a
                // cancellation exception, which is logged and rethrown rather than retried.
                using var cts = new CancellationTokenSource(TimeSpan.FromSeconds(20));

                return await httpClient.SendAsync(request, cts.Token)
                    .ConfigureAwait(false);
            }
        );
    }

    public async Task<R?> Post<C, R>(Uri requestUri, C content)
        where C : class
        where R : class
    {
        requestUri.NotNull();
        content.NotNull();

        // The token is read once and sent as a Bearer header; the request delegate ignores the
        // token it receives.
        var token = await _preferencesService.GetIdToken();
        // Generated once, outside the retries, so every retry of the same post carries the same
        // IdempotencyKey header.
        var idempotencyKey = Guid.NewGuid().ToString();

        return await SendHttpRequest<R>(
            authToken => Task.FromResult(new HttpRequestMessage(HttpMethod.Post, requestUri)),
            async (httpClient, request) =>
            {
                // The body is created inside the executing delegate so each attempt attaches fresh
                // content to its newly built request.
                var jsonContent = JsonContent.Create(content);
                jsonContent.Headers.Add("IdempotencyKey", idempotencyKey);
                request.Content = jsonContent;

                using var cts = new CancellationTokenSource(TimeSpan.FromSeconds(20));
                return await httpClient.SendAsync(request, cts.Token)
                    .ConfigureAwait(false);
            }, token);
    }

    public async Task SendFile(Uri requestUri, string filePath, string? deviceName, string? scannerName)
    {
        // Allows up to 10 attempts when opening or sending the file throws IOException, with 250
        // ms between them, and rethrows on the tenth failure; HTTP failures are retried separately
        // inside SendHttpRequest.
        var retry = 0;
        var done = false;
        do
        {
            try
            {
                var token = await _preferencesService.GetIdToken();
                await SendHttpRequest<object?>(
                    authToken => Task.FromResult(new HttpRequestMessage(HttpMethod.Options, requestUri)),
                    async (httpClient, request) =>
                    {
                        // Each HTTP retry runs this delegate again, which reopens the file and
                        // builds a new multipart POST.
                        var fileName = Path.GetFileName(filePath);
                        // FileShare.Read lets other readers keep the file open during the upload.
                        using var fileStream = File.Open(filePath, FileMode.Open, FileAccess.Read, FileShare.Read);

                        using var req = new HttpRequestMessage(HttpMethod.Post, requestUri);
                        using var content = new MultipartFormDataContent
                        {
                            { new StreamContent(fileStream), "file", fileName },
                            { new StringContent(deviceName ?? ""), "deviceName" },
                            { new StringContent(scannerName ?? ""), "scannerName" }
                        };
                        req.Content = content;

                        return await httpClient.SendAsync(req);
                    }, token);
                done = true;
            }
            catch(IOException) 
            {
                retry++;
                if (retry >= 10)
                {
                    throw;
                }
                await Task.Delay(TimeSpan.FromMilliseconds(250));
            }
        } while (!done);
    }

    private async Task<R?> SendHttpRequest<R>(
        Func<string?, Task<HttpRequestMessage>> getRequest,
        Func<HttpClient, HttpRequestMessage, Task<HttpResponseMessage>> executeRequest,
        string? bearerToken = null)
        where R : class
    {
        // One client per logical request is shared by all its retries and disposed when they
        // finish.
        using var httpClient = _httpClientFactory.CreateClient();
        // Starts at try 0 with at most 10 retries and a 1000 ms first delay, allowing up to 11
        // attempts in total.
        return await SendHttpRequestWithRetries<R>(httpClient, getRequest, executeRequest, bearerToken, 0, 10, 1000);
    }

    private async Task<R?> SendHttpRequestWithRetries<R>(
        HttpClient httpClient,
        Func<string?,Task<HttpRequestMessage>> getRequest,
        Func<HttpClient, HttpRequestMessage, Task<HttpResponseMessage>> executeRequest,
        string? bearerToken,
        int tryCount,
        int maxRetries,
        int delay)
        where R : class
    {
        try
        {
            // Set on the client's default headers, so a refreshed token passed into a retry
            // replaces the earlier one for later attempts on this client.
            if (!string.IsNullOrWhiteSpace(bearerToken))
            {
                httpClient.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", bearerToken);
            }

            // The delegate receives null here; on a 401 retry it is wrapped so that the refreshed
            // token reaches it.
            using var request = await getRequest.Invoke(null);
            using var httpResponseMessage = await executeRequest.Invoke(httpClient, request);

            if (!httpResponseMessage.IsSuccessStatusCode)
            {
                var responseContent = await httpResponseMessage.Content.ReadAsStringAsync();

                // The message is the status name, followed by " - " and the response body when
                // there is one.
                throw new HttpRequestException(
                    string.IsNullOrWhiteSpace(responseContent) ?
                        $"{httpResponseMessage.StatusCode}" :
                        $"{httpResponseMessage.StatusCode} - {responseContent}",
                    null,
                    httpResponseMessage.StatusCode);
            }

            // A success with 204, a zero Content-Length or no Content-Type yields null instead of
            // an attempt to parse JSON.
            if (httpResponseMessage.StatusCode == HttpStatusCode.NoContent ||
                httpResponseMessage.Content.Headers.ContentLength is 0 ||
                httpResponseMessage.Content.Headers.ContentType is null)
            {
                return null;
            }

            return await httpResponseMessage.Content.ReadFromJsonAsync<R?>(_jsonSerializerOptions);
        }
        catch (HttpRequestException ex) when (tryCount < maxRetries && (ex.StatusCode == HttpStatusCode.Unauthorized || HttpUtility.IsTransient(ex)))
        {
            // Reached only for 401 or for errors HttpUtility.IsTransient accepts, and only while
            // tryCount is below maxRetries; other exceptions, and these once the retries run out,
            // fall to the general handler below, which logs and rethrows.
            _logger.Error(ex, ex.Message);
            _logger.Information($"Essai {tryCount}, attente de {delay}ms", tryCount, delay);
            await Task.Delay(delay);

            // Waits the current delay first, then raises it by a quarter, rounded and capped at
            // 5000 ms: 1000, 1250, 1562, 1952, 2440, and so on until the cap.
            var newDelay = Math.Min(Convert.ToInt32(delay * 1.25), 5000);
            if(ex.StatusCode == HttpStatusCode.Unauthorized)
            {
                // Refreshes the token once per 401 and retries with the new token, used both as
                // the Bearer header and as input to the request delegate.
                var newToken = await _tokenUtility.RefreshToken();
                return await SendHttpRequestWithRetries<R>(httpClient, _ => getRequest(newToken), executeRequest,
                    newToken, tryCount + 1, maxRetries, newDelay);
            }
            else
            {
                return await SendHttpRequestWithRetries<R>(httpClient, getRequest, executeRequest, 
                    bearerToken, tryCount + 1, maxRetries, newDelay);
            }
        }
        catch (Exception ex)
        {
            _logger.Error(ex, ex.Message);
            throw;
        }
    }
}
