using ElleTra.Application.Models.Requests.Identity;
using ElleTra.Shared.Wrapper;
using System.Security.Claims;

namespace ElleTra.Infra.Client.Managers.Authentication;

/// <summary>
/// Login, logout and renewal of the access token.
/// </summary>
public interface IAuthenticationManager : IManager
{
    Task<ClaimsPrincipal> CurrentUser();
    Task<IResponse> Login(TokenRequest model);
    Task<IResponse> Logout();
    Task<string> RefreshToken();
    Task<string> TryForceRefreshToken();
    Task<string> TryRefreshToken();
}
