/*
 * Turns the JWT saved in browser local storage into the app's current user.
 * GetAuthenticationStateAsync reads the token on every call. With no token it returns an anonymous
 * user. Otherwise it sets the token as the shared HttpClient's bearer header and builds an
 * authenticated identity from the claims decoded out of the token's payload. StateChangedAsync
 * runs that same read and pushes the result to listening components, while MarkUserAsLoggedOut
 * pushes an anonymous user without reading storage.
 */
using Blazored.LocalStorage;
using ElleTra.Shared.Constants.Storage;
using Microsoft.AspNetCore.Components.Authorization;
using System.Net.Http.Headers;
using System.Security.Claims;
using System.Text.Json;

namespace ElleTra.Infra.Client.Authentication
{
    /// <summary>
    /// Builds the user from the JWT kept in local storage; with no token the user is anonymous.
    /// </summary>
    public class LocalAuthenticationStateProvider : AuthenticationStateProvider
    {
        /// <summary>
        /// The app's single HttpClient, so the header set here goes out with every manager's
        /// request.
        /// </summary>
        private readonly HttpClient httpClient;
        private readonly ILocalStorageService localStorage;

        public LocalAuthenticationStateProvider(HttpClient httpClient, ILocalStorageService localStorage)
        {
            this.httpClient = httpClient;
            this.localStorage = localStorage;
        }

        public override async Task<AuthenticationState> GetAuthenticationStateAsync()
        {
            var token = await localStorage.GetItemAsStringAsync(StorageConstants.Local.AuthToken);
            if (string.IsNullOrWhiteSpace(token))
            {
                // An identity built with no authentication type reports IsAuthenticated as false.
                return new AuthenticationState(new ClaimsPrincipal(new ClaimsIdentity()));
            }
            // A token stored before a page reload is sent again on the shared HttpClient.
            httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", token);
            // Passing an authentication type, here "jwt", is what makes this identity count as
            // authenticated.
            return new AuthenticationState(new ClaimsPrincipal(new ClaimsIdentity(ParseClaimsFromJwt(token), "jwt")));
        }

        public async Task StateChangedAsync()
        {
            // The state is computed before notifying, so listeners receive a task that has already
            // finished.
            var authState = Task.FromResult(await GetAuthenticationStateAsync());
            NotifyAuthenticationStateChanged(authState);
        }

        public void MarkUserAsLoggedOut()
        {
            var anonymousUser = new ClaimsPrincipal(new ClaimsIdentity());
            NotifyAuthenticationStateChanged(Task.FromResult(new AuthenticationState(anonymousUser)));
        }

        /// <summary>
        /// Reads the claims of the token's payload; the short JWT names are mapped to ClaimTypes and
        /// an array (several roles) gives one claim per item.
        /// </summary>
        private static IEnumerable<Claim> ParseClaimsFromJwt(string jwt)
        {
            // The payload is the second dot-separated segment and is written in base64url;
            // swapping '-' and '_' back gives standard base64.
            var payload = jwt.Split('.')[1].Replace('-', '+').Replace('_', '/');
            // Restores the padding that base64url drops: a length of 22 gets (4 - 2) % 4 = 2 '='
            // signs, and a length of 24 gets none.
            payload = payload.PadRight(payload.Length + (4 - payload.Length % 4) % 4, '=');
            var keyValuePairs = JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(Convert.FromBase64String(payload));
            var claims = new List<Claim>();
            foreach (var (key, value) in keyValuePairs)
            {
                var type = key switch
                {
                    "nameid" or "sub" => ClaimTypes.NameIdentifier,
                    "unique_name" or "name" => ClaimTypes.Name,
                    "email" => ClaimTypes.Email,
                    "role" or "roles" => ClaimTypes.Role,
                    _ => key
                };
                // For example, "role": ["A", "B"] gives two Role claims.
                if (value.ValueKind == JsonValueKind.Array)
                {
                    claims.AddRange(value.EnumerateArray().Select(v => new Claim(type, v.ToString())));
                }
                else
                {
                    // Non-string values, such as numbers, become their JSON text.
                    claims.Add(new Claim(type, value.ToString()));
                }
            }
            return claims;
        }
    }
}
