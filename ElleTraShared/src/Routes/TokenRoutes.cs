/*
 * Token paths; Refresh extends the Get path with a refresh segment.
 */
namespace ElleTra.Infra.Shared.Routes
{
    public static class TokenRoutes
    {
        public const string Get = "api/identity/token";
        public const string Refresh = "api/identity/token/refresh";
    }
}
