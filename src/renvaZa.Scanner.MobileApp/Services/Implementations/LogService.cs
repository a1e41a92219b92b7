/*
 * Builds a Serilog logger that writes to the debug output and to a daily rolling file at the
 * configured path, and exposes error, information and warning calls on it. It also lists and
 * deletes files in the configured log folder, which the log upload uses to send old files and then
 * remove them.
 */
using System.IO;
using System.Runtime.CompilerServices;
using renvaZa.Scanner.MobileApp.Model;
using renvaZa.Infrastructure;
using Microsoft.Maui.ApplicationModel;
using Serilog;
using Serilog.Configuration;
using Serilog.Events;

namespace renvaZa.Scanner.MobileApp.Services
{
  public class LogService : ILogService
  {
    private readonly ILogger _logger;
    private readonly LoggerConfigurations _loggerConfiguration;

    public LogService(IAppInfo appInfo, LoggerConfigurations loggerConfiguration)
    {
      _loggerConfiguration = loggerConfiguration.NotNull(nameof(loggerConfiguration));

      // Assigning Log.Logger replaces the process-wide static logger, so each new instance
      // reconfigures logging for all code that uses Log. Files roll daily or at 1 GiB, at most 25
      // are kept, and shared lets other processes write to the same file.
      Log.Logger = new LoggerConfiguration()
        .MinimumLevel.Information()
        .WriteTo.Debug(restrictedToMinimumLevel: LogEventLevel.Information, outputTemplate: "[{Timestamp:HH:mm:ss} {Level:u3}] {Message:lj}{NewLine}{Exception}")
        .WriteTo.File(
          loggerConfiguration.FullPath,
          rollingInterval: RollingInterval.Day,
          fileSizeLimitBytes: 1_073_741_824,
          shared: true,
          retainedFileCountLimit: 25,
          outputTemplate: "{Timestamp:yyyy-MM-dd HH:mm:ss.fff zzz} [{Level:u3}] {Message:lj}{NewLine}{Exception}")
        .CreateLogger();

      _logger = Log.Logger;
    }

    /// <summary>
    /// Appends the calling member, its source file path and its line number to the message; the
    /// compiler fills these in at each call site.
    /// </summary>
    public void Error(Exception ex, string message, [CallerMemberName] string callerName = "",
      [CallerLineNumber] int lineNumber = -1, [CallerFilePath] string filePath = "")
    {
      _logger.Error(ex,
        $"{message} - {callerName} - {filePath} - line: {lineNumber}");
    }

    public void Information(string messageTemplate, params object[] propertyValues)
    {
      _logger.Information(messageTemplate, propertyValues);
    }

    public void Warning(string messageTemplate, params object[] propertyValues)
    {
      _logger.Warning(messageTemplate, propertyValues);
    }

    public string[] GetLogFiles()
    {
      return Directory.EnumerateFiles(_loggerConfiguration.BaseLogFolder).ToArray();
    }

    public void DeleteFile(string filePath) => File.Delete(filePath);
  }
}
