/*
 * Sends ticket scans, let-in and let-out actions, manual let-in creation and paged ticket searches
 * to the HTTP API. Each public method wraps a private one in a try block that logs any exception
 * and rethrows it, so argument checks in the private methods are logged too. The private methods
 * check their input, resolve a versioned relative path against the API base URL from preferences,
 * build a request carrying the stored scanner name, and post it through the shared HTTP utility.
 * Scan calls return the server result, which may be null, while Search turns a null result into an
 * empty array.
 */
using renvaZa.Infrastructure;
using renvaZa.Scanner.DTO;
using renvaZa.Scanner.DTO.Requests.Scan;
using renvaZa.Scanner.DTO.Requests.ScanList;
using renvaZa.Scanner.MobileApp.Utilities;
using System;
using System.Linq;
using System.Net.Http;
using System.Text.Json;
using System.Threading.Tasks;
using System.Text.Json.Serialization;

namespace renvaZa.Scanner.MobileApp.Services;

public class ScanService : IScanService
{
  private readonly IPreferencesService _preferencesService;
  private readonly ITuxedoScannerHttpUtility _tuxedoScannerHttpUtility;
  private readonly ILogService _logService;
  /// <summary>
  /// Relative paths: scan actions use the v2.1 routes and search uses v2. A base URL without a
  /// trailing slash loses its last path segment when they are joined.
  /// </summary>
  private readonly string _PerformScanActivityUrl = "v2.1/Scan";
  private readonly string _LetInUrl = "v2.1/Scan/letin";
  private readonly string _LetOutUrl = "v2.1/Scan/letout";
  private readonly string _CreateLetInUrl = "v2.1/Scan/createletin";
  private readonly string _SearchUrl = "v2/ScanList";

  public ScanService(ITuxedoScannerHttpUtility tuxedoScannerHttpUtility, ILogService logService, IPreferencesService preferencesService)
  {
    _tuxedoScannerHttpUtility = tuxedoScannerHttpUtility.NotNull(nameof(tuxedoScannerHttpUtility));
    _logService = logService.NotNull(nameof(logService));
    _preferencesService = preferencesService.NotNull(nameof(preferencesService));
  }

  /// <summary>
  /// Posts to the generic scan route with whatever direction the caller gives, unlike the let-in
  /// and let-out calls, which fix it.
  /// </summary>
  public async Task<PerformScanActivityResult?> PerformScanActivity(string[] showIds, string scanHashCode, VMScanDirection direction, string? section)
  {
    try
    {
      return await PerformScanActivityFromApi(showIds, scanHashCode, direction, section);
    }
    catch (Exception e)
    {
      _logService.Error(e, $"PerformScanActivity failed.");
      throw;
    }
  }
  public async Task<PerformScanActivityResult?> PerformInActivity(string[] showIds, string scanHashCode, string? section, bool bypassValidity)
  {
    try
    {
      return await PerformInActivityFromApi(showIds, scanHashCode, section, bypassValidity);
    }
    catch (Exception e)
    {
      _logService.Error(e, $"PerformInActivityFromApi failed.");
      throw;
    }
  }
  public async Task<PerformScanActivityResult?> PerformOutActivity(string[] showIds, string scanHashCode, string? section)
  {
    try
    {
      return await PerformOutActivityFromApi(showIds, scanHashCode, section);
    }
    catch (Exception e)
    {
      _logService.Error(e, $"PerformOutActivityFromApi failed.");
      throw;
    }
  }

  /// <summary>
  /// Takes a single show id and a raw scan code instead of an id array and hash code, and posts a
  /// different request type.
  /// </summary>
  public async Task<PerformScanActivityResult?> CreateLetIn(string showId, string scanCode, string? section)
  {
    try
    {
      return await CreateLetInFromApi(showId, scanCode, section);
    }
    catch (Exception e)
    {
      _logService.Error(e, $"CreateLetIn failed.");
      throw;
    }
  }

  /// <summary>
  /// pageNumber and pageSize are forwarded unchanged; only the show id array is checked.
  /// </summary>
  public async Task<VMShowScanTicket[]> Search(string[] showIds, bool onlyValid, int pageNumber, int pageSize, string? searchString)
  {
    try
    {
      return await SearchFromApi(showIds, onlyValid, pageNumber, pageSize, searchString);
    }
    catch (Exception e)
    {
      _logService.Error(e, $"Search failed.");
      throw;
    }
  }

  private async Task<PerformScanActivityResult?> PerformScanActivityFromApi(string[] showIds, string scanHashCode, VMScanDirection direction, string? section)
  {
    // These checks throw inside the public method's try block, so an empty id array or a blank
    // hash code is logged before it reaches the caller.
    showIds.NotNullOrEmpty(nameof(showIds));
    scanHashCode.NotNullOrWhiteSpace(nameof(scanHashCode));

    var customUrl = _PerformScanActivityUrl; // In the case override the base url (apiUrl).

    Uri providerUrl = new(new(_preferencesService.ApiUrl), customUrl);

    PerformScanActivityRequest requestBody = new()
    {
      ShowIds = showIds,
      Section = section,
      ScannerName = _preferencesService.ScannerName,
      ScanHashCode = scanHashCode,
      Direction = direction
    };

    return await _tuxedoScannerHttpUtility.Post<PerformScanActivityRequest, PerformScanActivityResult>(providerUrl, requestBody);
  }

  private async Task<PerformScanActivityResult?> PerformInActivityFromApi(string[] showIds, string scanHashCode, string? section, bool bypassValidity)
  {
    showIds.NotNullOrEmpty(nameof(showIds));
    scanHashCode.NotNullOrWhiteSpace(nameof(scanHashCode));

    var customUrl = _LetInUrl; // In the case override the base url (apiUrl).

    Uri providerUrl = new(new(_preferencesService.ApiUrl), customUrl);

    // Direction is fixed to In for the let-in route, and bypassValidity is forwarded to the
    // server.
    PerformScanActivityRequest requestBody = new()
    {
      BypassValidity = bypassValidity,
      Direction = VMScanDirection.In,
      ScanHashCode = scanHashCode,
      ScannerName = _preferencesService.ScannerName,
      Section = section,
      ShowIds = showIds
    };

    return await _tuxedoScannerHttpUtility.Post<PerformScanActivityRequest, PerformScanActivityResult>(providerUrl, requestBody);
  }

  private async Task<PerformScanActivityResult?> PerformOutActivityFromApi(string[] showIds, string scanHashCode, string? section)
  {
    showIds.NotNullOrEmpty(nameof(showIds));
    scanHashCode.NotNullOrWhiteSpace(nameof(scanHashCode));

    var customUrl = _LetOutUrl; // In the case override the base url (apiUrl).

    Uri providerUrl = new(new(_preferencesService.ApiUrl), customUrl);

    // Direction is fixed to Out; BypassValidity is left unset, so it keeps the request type's
    // default.
    PerformScanActivityRequest requestBody = new()
    {
      Direction = VMScanDirection.Out,
      ScanHashCode = scanHashCode,
      ScannerName = _preferencesService.ScannerName,
      Section = section,
      ShowIds = showIds
    };

    return await _tuxedoScannerHttpUtility.Post<PerformScanActivityRequest, PerformScanActivityResult>(providerUrl, requestBody);
  }

  private async Task<PerformScanActivityResult?> CreateLetInFromApi(string showId, string scanCode, string? section)
  {
    // Both values must be non-blank, while section may be null.
    showId.NotNullOrWhiteSpace(nameof(showId));
    scanCode.NotNullOrWhiteSpace(nameof(scanCode));

    var customUrl = _CreateLetInUrl; // In the case override the base url (apiUrl).

    Uri providerUrl = new(new(_preferencesService.ApiUrl), customUrl);

    CreateLetInRequest requestBody = new()
    {
      ShowId = showId, ScanCode = scanCode, ScannerName = _preferencesService.ScannerName, Section = section
    };

    // Returns the server result as is, including null.
    return await _tuxedoScannerHttpUtility.Post<CreateLetInRequest, PerformScanActivityResult>(providerUrl, requestBody);
  }

  private async Task<VMShowScanTicket[]> SearchFromApi(string[] showIds, bool onlyValid, int pageNumber, int pageSize, string? searchString)
  {
    showIds.NotNullOrEmpty(nameof(showIds));

    var customUrl = _SearchUrl; // In the case override the base url (apiUrl).

    Uri providerUrl = new(new(_preferencesService.ApiUrl), customUrl);

    SearchRequest requestBody = new()
    {
      ShowIds = showIds,
      SearchString = searchString,
      PageNumber = pageNumber,
      PageSize = pageSize,
      OnlyValid = onlyValid
    };

    var result =  await _tuxedoScannerHttpUtility.Post<SearchRequest, VMShowScanTicket[]>(providerUrl, requestBody);
    return result ?? Enumerable.Empty<VMShowScanTicket>().ToArray();
  }
}
