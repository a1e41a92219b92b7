/*
 * Declares a token service that turns a context of type T into a token string and reads T or a
 * claims principal back from a token.
 */
using System.Security.Claims;
using System.Threading.Tasks;

namespace renvaZa.Infrastructure
{
  public interface IJwtService<T>
  {
    string Name { get; }
    string GenerateToken(T context);
    T Validate(string token);
    Task<T> ValidateAsync(string token);
    ClaimsPrincipal GetClaimsPrincipal(string token);
  }
}
