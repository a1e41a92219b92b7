/*
 * Uploads every file in the log folder to the account logs endpoint, tagged with the device name
 * and the stored scanner name. Each file is deleted after a successful send, except the most
 * recently written one. A failure on one file is logged and the loop continues with the next.
 */
using renvaZa.Infrastructure;
using renvaZa.Scanner.MobileApp.Utilities;

namespace renvaZa.Scanner.MobileApp.Services;

public class MiscService : IMiscService
{
  private readonly ILogService _logService;
  private readonly IPreferencesService _preferencesService;
  private readonly ITuxedoScannerHttpUtility _tuxedoScannerHttpUtility;
  private readonly string _SendFileUrl = "v2/Account/logs";

  public MiscService(ITuxedoScannerHttpUtility tuxedoScannerHttpUtility,
    ILogService logService,
    IPreferencesService preferencesService)
  {
    _logService = logService.NotNull(nameof(logService));
    _preferencesService = preferencesService.NotNull(nameof(preferencesService));
    _tuxedoScannerHttpUtility = tuxedoScannerHttpUtility.NotNull(nameof(tuxedoScannerHttpUtility));
  }

  public async Task UploadLogs(string deviceName)
  {
    var scannerName = _preferencesService.ScannerName;

    var files = _logService.GetLogFiles();
    // With no files, MaxBy returns null and the loop below does nothing; files are compared by
    // their full path strings.
    var activeLogFile = files.MaxBy(f => File.GetLastWriteTimeUtc(f)); // the logger still writes to the newest file

    var baseUrl = new Uri(_preferencesService.ApiUrl);
    var sendFileUri = new Uri(baseUrl, _SendFileUrl);
    
    _logService.Information("{count} fichiers de logs", files.Length);

    foreach (var file in files)
    {
      try
      {
        _logService.Information("Envoi de {file}", file);
        await _tuxedoScannerHttpUtility.SendFile(sendFileUri, file, deviceName, scannerName);
        // Deletion runs only after SendFile returned without throwing, so a failed upload keeps
        // its file for the next attempt.
        if (file != activeLogFile)
        {
          _logService.DeleteFile(file);
        }
      }
      catch (Exception e)
      {
        _logService.Error(e, "UploadLogs");
      }
    }
  }
}
