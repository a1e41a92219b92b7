/*
 * Declares logging at three levels plus listing and deleting log files by path.
 */
using System;
using System.Runtime.CompilerServices;

namespace renvaZa.Scanner.MobileApp.Services
{
    public interface ILogService
    {
        /// <summary>
        /// The caller attributes let the compiler fill in the calling member, line and file, so
        /// callers pass only the exception and message.
        /// </summary>
        void Error(Exception ex, string message, [CallerMemberName] string callerName = "", [CallerLineNumber] int lineNumber = -1, [CallerFilePath] string filePath = "");
        void Information(string messageTemplate, params object[] propertyValues);
        void Warning(string messageTemplate, params object[] propertyValues);

        string[] GetLogFiles();

        void DeleteFile(string filePath);
    }
}
