/*
 * Fetches the section names for a set of shows from the API and turns them into a display list
 * that always starts with the localized all-sections entry. ListByEvents calls ListFromApi, which
 * resolves the endpoint against the API base URL from preferences and posts the show ids; a null
 * response becomes an empty sequence. Any failure is logged and rethrown to the caller.
 */
using renvaZa.Infrastructure;
using renvaZa.Scanner.DTO.Requests.Show;
using renvaZa.Scanner.MobileApp.Extensions;
using renvaZa.Scanner.MobileApp.Properties;
using renvaZa.Scanner.MobileApp.Utilities;

namespace renvaZa.Scanner.MobileApp.Services
{
    public class SectionService : ISectionService
    {
        private readonly IPreferencesService _preferencesService;
        private readonly ITuxedoScannerHttpUtility _tuxedoScannerHttpUtility;
        private readonly ILogService _logService;
        private readonly string _SectionsForShowsUrl = "v2/Show/sections";

        public SectionService(ITuxedoScannerHttpUtility tuxedoScannerHttpUtility, ILogService logService, IPreferencesService preferencesService)
        {
            _tuxedoScannerHttpUtility = tuxedoScannerHttpUtility.NotNull(nameof(tuxedoScannerHttpUtility));
            _logService = logService.NotNull(nameof(logService));
            _preferencesService = preferencesService.NotNull(nameof(preferencesService));
        }

        public async Task<IEnumerable<string>> ListByEvents(string[] eventIds)
        {
            try
            {
                var sections = await ListFromApi(eventIds);

                var result = new List<string>() { Resources.AllSections };

                // With zero or one section only the all-sections entry is returned, so a reply of
                // ["A"] yields just [AllSections]; this count is taken before blank names are
                // removed.
                if (sections is null ||sections.Count() <= 1)
                {
                    return result;
                }

                sections = sections.Where(s => !string.IsNullOrWhiteSpace(s));
                // Blank names are dropped and the rest are ordered by their sanitized form, not
                // their raw text.
                result.AddRange(sections.OrderBy(s => s.SanitizeStringForSort()));

                return result;
            }
            catch (Exception ex)
            {
                _logService.Error(ex, "ListByEvent failed.");
                // A bare throw keeps the original stack trace.
                throw;
            }
        }

        private async Task<IEnumerable<string>> ListFromApi(string[] showIds)
        {
            // A null or empty id array throws before any request is made.
            showIds.NotNullOrEmpty(nameof(showIds));

            var url = _SectionsForShowsUrl;
            var baseUri = new Uri(_preferencesService.ApiUrl);
            var requestUri = new Uri(baseUri, url);
            var request = new GetSectionForShowsRequest()
            {
                ShowIds = showIds
            };
            var result = await _tuxedoScannerHttpUtility.Post<GetSectionForShowsRequest, IEnumerable<string>>(requestUri, request);

            return result ?? Array.Empty<string>();
        }
    }
}
