/*
 * Declares GET overloads taking a string, a Uri or a caller-supplied HttpClient, plus a POST;
 * every bearer token is optional and defaults to null.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace renvaZa.Scanner.MobileApp.Utilities
{
    public interface IHttpUtility
    {
        Task<R> Get<R>(string requestUri, string? bearerToken = default) where R : class;
        Task<R> Get<R>(HttpClient httpClient, string requestUri, string? bearerToken = default) where R : class;
        Task<R> Get<R>(Uri requestUri, string? bearerToken = default) where R : class;
        /// <summary>
        /// C is the request body type and R the response type; both must be reference types.
        /// </summary>
        Task<R> Post<C, R>(Uri requestUri, C content, string? bearerToken = default) where R : class where C : class;
    }
}
