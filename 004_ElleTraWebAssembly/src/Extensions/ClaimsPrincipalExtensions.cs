using System.Security.Claims;

namespace ElleTra.WebAssembly.Extensions
{
    public static class ClaimsPrincipalExtensions
    {
        /// <summary>
        /// True when the permission is named in the first role claim, which holds all the user's
        /// permissions joined by commas.
        /// </summary>
        public static bool TemPermissao(this ClaimsPrincipal user, string permissao)
        {
            return user.FindFirst(ClaimTypes.Role)?.Value.Contains(permissao) ?? false;
        }
    }
}
