/*
 * Declares a user lookup by id whose result is nullable.
 */
using renvaZa.Tuxedo.Model.Legacy.Firebase;
using System.Threading.Tasks;

namespace renvaZa.Scanner.MobileApp.Services
{
    public interface IUserService
    {
        Task<User?> GetById(string id);
    }
}
