/*
 * Sends JSON HTTP requests with an optional bearer token and retries failures that may pass on a
 * later try. Each public Get or Post checks its address and builds a lambda that creates a fresh
 * request with a 20-second timeout. SendHttpRequest uses a client from the factory unless one is
 * passed in. SendHttpRequestWithRetries runs the lambda, turns a non-success status into
 * HttpRequestException, returns null for empty replies and otherwise deserialises the body with
 * the injected options.
 */
using System.Net.Http.Json;
using System.Text.Json;
using renvaZa.Scanner.MobileApp.Services;
using renvaZa.Infrastructure;

namespace renvaZa.Scanner.MobileApp.Utilities;

public class HttpUtility : IHttpUtility
{
    private readonly IHttpClientFactory _httpClientFactory;
    private readonly JsonSerializerOptions _jsonSerializerOptions;
    private readonly ILogService _logger;

    public HttpUtility(IHttpClientFactory httpClientFactory, JsonSerializerOptions jsonSerializerOptions, ILogService logger)
    {
        _httpClientFactory = httpClientFactory.NotNull(nameof(httpClientFactory));
        _jsonSerializerOptions = jsonSerializerOptions.NotNull(nameof(jsonSerializerOptions));
        _logger = logger;
    }

    public async Task<R?> Get<R>(string requestUri, string? bearerToken = null) where R : class
    {
        requestUri.NotNullOrWhiteSpace(nameof(requestUri));

        // A relative address such as "api/events" fails here with FormatException, since no base
        // address is applied.
        if (!Uri.TryCreate(requestUri, UriKind.Absolute, out var uri))
        {
            throw new FormatException(nameof(requestUri));
        }

        return await Get<R>(uri, bearerToken);
    }

    public async Task<R?> Get<R>(HttpClient httpClient, string requestUri, string? bearerToken = null) where R : class
    {
        httpClient.NotNull(nameof(httpClient));
        requestUri.NotNullOrWhiteSpace(nameof(requestUri));

        if (!Uri.TryCreate(requestUri, UriKind.Absolute, out var uri))
        {
            throw new FormatException(nameof(requestUri));
        }

        return await Get<R>(httpClient, uri, bearerToken);
    }

    public async Task<R?> Get<R>(Uri requestUri, string? bearerToken = null) where R : class
    {
        requestUri.NotNull(nameof(requestUri));

        return await SendHttpRequest<R>(async (httpClient) =>
        {
            // The request is built inside the lambda so that each retry sends a new message,
            // because an HttpRequestMessage cannot be sent twice.
            var request = new HttpRequestMessage(HttpMethod.Get, requestUri);

            // Cancellation after 20 seconds raises a cancellation exception, not
            // HttpRequestException, so the retry filter lets it through to the rethrowing catch.
            using var cts = new CancellationTokenSource(TimeSpan.FromSeconds(20));
            return await httpClient.SendAsync(request, cts.Token).ConfigureAwait(false);
        }, bearerToken);
    }

    public async Task<R?> Get<R>(HttpClient httpClient, Uri requestUri, string? bearerToken = null) where R : class
    {
        requestUri.NotNull(nameof(requestUri));

        return await SendHttpRequest<R>(httpClient, async (httpClient) =>
        {
            var request = new HttpRequestMessage(HttpMethod.Get, requestUri);

            using var cts = new CancellationTokenSource(TimeSpan.FromSeconds(20));
            return await httpClient.SendAsync(request, cts.Token).ConfigureAwait(false);
        }, bearerToken);
    }

    public async Task<R?> Post<C, R>(Uri requestUri, C content, string? bearerToken = null) where C : class where R : class
    {
        requestUri.NotNull(nameof(requestUri));
        content.NotNull(nameof(content));

        // Generate a unique key for this request
        var requestId = Guid.NewGuid().ToString();

        // requestId is captured outside the lambda, so every retry of this post carries the same
        // IdempotencyKey header.
        return await SendHttpRequest<R>(async (httpClient) =>
        {
            var request = new HttpRequestMessage(HttpMethod.Post, requestUri);
            var jsonContent = JsonContent.Create(content);

            // Add the unique key to the headers
            jsonContent.Headers.Add("IdempotencyKey", requestId);

            request.Content = jsonContent;

            using var cts = new CancellationTokenSource(TimeSpan.FromSeconds(20));
            return await httpClient.SendAsync(request, cts.Token).ConfigureAwait(false);
        }, bearerToken);
    }

    private async Task<R?> SendHttpRequest<R>(Func<HttpClient, Task<HttpResponseMessage>> httpRequest, string? bearerToken = null) where R : class
    {
        // The client made here is disposed when the whole retry sequence ends; a client passed in
        // by the caller is not disposed here.
        using var httpClient = _httpClientFactory.CreateClient();
        return await SendHttpRequest<R>(httpClient, httpRequest, bearerToken);
    }

    private async Task<R?> SendHttpRequest<R>(HttpClient httpClient, Func<HttpClient, Task<HttpResponseMessage>> httpRequest, string? bearerToken = null) where R : class
    {
        // Starts at try 0 with up to 10 retries, which is at most 11 sends, and waits 1000 ms
        // before the first retry.
        return await SendHttpRequestWithRetries<R>(httpClient, httpRequest, bearerToken, 0, 10, 1000);
    }

    private async Task<R?> SendHttpRequestWithRetries<R>(HttpClient httpClient, Func<HttpClient, Task<HttpResponseMessage>> httpRequest, string? bearerToken, int tryCount, int maxRetries, int delay) where R : class
    {
        try
        {
            if (!string.IsNullOrWhiteSpace(bearerToken))
            {
                // The header is set on the client itself, so it also applies to later requests
                // sent through that same client.
                httpClient.DefaultRequestHeaders.Authorization = new("Bearer", bearerToken);
            }

            using var httpResponseMessage = await httpRequest(httpClient);

            if (!httpResponseMessage.IsSuccessStatusCode)
            {
                var body = await httpResponseMessage.Content.ReadAsStringAsync();
                // The status code goes into the exception so that IsTransient can classify it; a
                // 404, for example, is not retried and reaches the general catch.
                throw new HttpRequestException(string.IsNullOrWhiteSpace(body) ? $"{httpResponseMessage.StatusCode}" : $"{httpResponseMessage.StatusCode} - {body}", null, httpResponseMessage.StatusCode);
            }

            // A 204, a zero Content-Length or a missing Content-Type all yield null instead of a
            // JSON parse error.
            if (httpResponseMessage.StatusCode == System.Net.HttpStatusCode.NoContent)
            {
                return default;
            }

            if (httpResponseMessage.Content.Headers.ContentLength is 0)
            {
                return default;
            }

            if (httpResponseMessage.Content.Headers.ContentType is null)
            {
                return default;
            }

            return await httpResponseMessage.Content.ReadFromJsonAsync<R>(_jsonSerializerOptions);
        }
        catch (HttpRequestException ex) when (tryCount < maxRetries && IsTransient(ex))
        {
            _logger.Error(ex, ex.Message);
            _logger.Information($"Essai {tryCount}, attente de {delay}ms", tryCount, delay);

            await Task.Delay(delay);

            // Each wait grows by a quarter, with halves rounded to even, and is capped at 5000 ms:
            // 1000, 1250, 1562, 1952, 2440 and so on.
            int newDelay = Math.Min(Convert.ToInt32(delay * 1.25), 5000); // Limite à 5 secondes max

            // The recursive call reuses the same client and lambda; once tryCount reaches 10 the
            // filter fails and the exception goes to the general catch.
            return await SendHttpRequestWithRetries<R>(httpClient, httpRequest, bearerToken, tryCount + 1, maxRetries, newDelay);
        }
        // for all the rest, return to the driver
        catch(Exception ex)
        {
            // Non-transient HTTP failures, JSON errors and cancellations are logged, then rethrown
            // with their stack trace.
            _logger.Error(ex, ex.Message);
            throw;
        }
    }

    /// <summary>A failure that may pass on a later try: no answer, a time-out, too many requests or a server error.</summary>
    internal static bool IsTransient(HttpRequestException ex) =>
        ex.StatusCode is null or System.Net.HttpStatusCode.RequestTimeout or System.Net.HttpStatusCode.TooManyRequests || (int)ex.StatusCode >= 500;
}
