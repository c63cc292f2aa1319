/*
 * Reads the caller's user id and principal from the current HttpContext.
 */
using System.Security.Claims;
using ElleTra.Application.Interfaces.Services;

namespace ElleTra.Server.Services;

public class CurrentUserService(IHttpContextAccessor httpContextAccessor) : ICurrentUserService
{
    /// <summary>
    /// 0 when there is no request, no NameIdentifier claim, or a non-integer one.
    /// </summary>
    public int UserId => int.TryParse(httpContextAccessor.HttpContext?.User.FindFirstValue(ClaimTypes.NameIdentifier), out var id) ? id : 0;

    public Task<int> GetUserIdAsync() => Task.FromResult(UserId);

    public Task<ClaimsPrincipal> GetUserPricipal() => Task.FromResult(httpContextAccessor.HttpContext?.User);
}
