/*
 * Declares one call that lists section names for a set of event ids.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace renvaZa.Scanner.MobileApp.Services
{
    public interface ISectionService
    {
        Task<IEnumerable<string>> ListByEvents(string[] eventIds);
    }
}
