/*
 * Declares HTTP calls with no bearer-token parameter, unlike IHttpUtility: a GET, a POST and a
 * file upload tagged with device and scanner names.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace renvaZa.Scanner.MobileApp.Utilities
{
    public interface ITuxedoScannerHttpUtility
    {
        Task<R> GetAuthInQuery<R>(string requestUri) where R : class;
        Task<R> Post<C, R>(Uri requestUri, C content) where C : class where R : class;
        Task SendFile(Uri requestUri, string filePath, string deviceName, string scannerName);
    }
}
