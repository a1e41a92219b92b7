/*
 * Fetches show records from the HTTP API through the shared scanner HTTP utility. List posts a
 * filter and a sort order to the search endpoint, and GetByIds posts a set of show ids to the base
 * show endpoint. Both build the URL by resolving a relative path against the API base address,
 * which is read from preferences on every call. A null response body becomes an empty collection,
 * and failures are logged and rethrown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Threading.Tasks;
using System.Web;
using renvaZa.Infrastructure;
using renvaZa.Scanner.DTO;
using renvaZa.Scanner.DTO.Requests.Show;
using renvaZa.Scanner.MobileApp.Utilities;

namespace renvaZa.Scanner.MobileApp.Services;

public class EventService : IEventService
{
  private readonly IPreferencesService _preferencesService;
  private readonly ITuxedoScannerHttpUtility _tuxedoScannerHttpUtility;
  private readonly ILogService _logService;
  /// <summary>
  /// Relative path resolved against ApiUrl with the Uri(base, relative) constructor, so if ApiUrl
  /// does not end with a slash its last path segment is replaced rather than extended.
  /// </summary>
  private readonly string _EventsUrl = "v2/Show";

  public EventService(IPreferencesService preferencesService,
    ITuxedoScannerHttpUtility tuxedoScannerHttpUtility,
    ILogService logService)
  {
    _preferencesService = preferencesService.NotNull(nameof(preferencesService));
    _tuxedoScannerHttpUtility = tuxedoScannerHttpUtility.NotNull(nameof(tuxedoScannerHttpUtility));
    _logService = logService.NotNull(nameof(logService));
  }

  public async Task<IEnumerable<VMShow>> List(ShowSearchRequestFilter filter, ShowSearchRequestOrderField sort, ShowSearchRequestOrderDirection direction)
  {
    try
    {
      // Only HttpRequestException is logged here; any other exception from the call reaches the
      // caller unlogged.
      return await ListFromApi(filter, sort, direction);
    }
    catch (HttpRequestException ex)
    {
      _logService.Error(ex, $"ListFromApi failed.");
      throw;
    }
  }

  public async Task<VMShow[]> GetByIds(string[] ids)
  {
    // The check runs outside the try block, so a null or empty array throws without a log entry.
    ids.NotNullOrEmpty(nameof(ids));

    try
    {
      return await GetEventByIds(ids);
    }
    catch (Exception e)
    {
      _logService.Error(e, $"GetByIds({string.Join(',', ids)}) failed.");
      throw;
    }
  }

    private async Task<VMShow[]> GetEventByIds(string[] ids)
    {
        Uri providerUrl = new(new(_preferencesService.ApiUrl), _EventsUrl);

        GetByIdsRequest requestBody = new()
        {
            ShowIds = ids
        };

        var result = await _tuxedoScannerHttpUtility.Post<GetByIdsRequest, VMShow[]>(providerUrl, requestBody);
        return result ?? Enumerable.Empty<VMShow>().ToArray();
    }

  private async Task<IEnumerable<VMShow>> ListFromApi(ShowSearchRequestFilter filter, ShowSearchRequestOrderField field, ShowSearchRequestOrderDirection direction)
  {
    Uri providerUrl = new(new(_preferencesService.ApiUrl), _EventsUrl + "/search"); 

    var request = new ShowSearchRequest
    {
      Filter = filter,
      Order = new ShowSearchRequestOrder()
      {
        Field = field,
        Direction = direction
      }
    };

    var result = await _tuxedoScannerHttpUtility.Post<ShowSearchRequest, IEnumerable<VMShow>>(providerUrl, request);
    return result ?? Enumerable.Empty<VMShow>();
  }
}
