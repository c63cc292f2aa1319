/*
 * Gives the current user's id, as a property or asynchronously, and ClaimsPrincipal.
 */
using System.Security.Claims;

namespace ElleTra.Application.Interfaces.Services;

public interface ICurrentUserService
{
    int UserId { get; }

    Task<int> GetUserIdAsync();

    Task<ClaimsPrincipal> GetUserPricipal();
}
