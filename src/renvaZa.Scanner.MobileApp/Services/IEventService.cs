/*
 * Declares event retrieval: List takes the same filter, sort field and direction types the
 * preferences store, while GetByIds fetches events by id.
 */
using renvaZa.Scanner.DTO;
using renvaZa.Scanner.DTO.Requests.Show;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace renvaZa.Scanner.MobileApp.Services
{
    public interface IEventService
    {
        Task<IEnumerable<VMShow>> List(ShowSearchRequestFilter filter, ShowSearchRequestOrderField sort, ShowSearchRequestOrderDirection direction);
        Task<VMShow[]> GetByIds(string[] ids);
    }
}
