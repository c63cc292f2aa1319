/*
 * Handles the client-side session. Login posts credentials to the token route, saves the returned
 * access and refresh tokens in browser local storage, notifies the authentication state provider,
 * and sets the bearer header on the HttpClient. Logout clears all three. RefreshToken trades the
 * stored token pair for a new one. TryForceRefreshToken calls it only when a refresh token is
 * stored and the access token's exp claim is a minute or less away. Local storage, the provider
 * and the default Authorization header are the state these methods share.
 */
using Blazored.LocalStorage;
using Microsoft.AspNetCore.Components.Authorization;
using ElleTra.Application.Models.Requests.Identity;
using ElleTra.Application.Models.Responses;
using ElleTra.Infra.Client.Authentication;
using ElleTra.Infra.Client.Extentions;
using ElleTra.Infra.Shared.Routes;
using ElleTra.Shared.Constants.Storage;
using ElleTra.Shared.Wrapper;
using System.Net.Http.Headers;
using System.Net.Http.Json;
using System.Security.Claims;

namespace ElleTra.Infra.Client.Managers.Authentication
{
    public class AuthenticationManager : IAuthenticationManager
    {
        private readonly HttpClient httpClient;
        private readonly ILocalStorageService localStorage;
        private readonly AuthenticationStateProvider authenticationStateProvider;

        public AuthenticationManager(ILocalStorageService localStorageService, AuthenticationStateProvider stateProvider, HttpClient http)
        {
            httpClient = http;
            localStorage = localStorageService;
            authenticationStateProvider = stateProvider;
        }

        public async Task<ClaimsPrincipal> CurrentUser()
        {
            var state = await authenticationStateProvider.GetAuthenticationStateAsync();
            return state.User;
        }

        public async Task<IResponse> Login(TokenRequest model)
        {
            var response = await httpClient.PostAsJsonAsync(TokenRoutes.Get, model);
            var result = await response.ToResponseAsync<TokenResponse>();
            if (result.Succeeded)
            {
                await localStorage.SetItemAsStringAsync(StorageConstants.Local.AuthToken, result.Data.Token);
                await localStorage.SetItemAsStringAsync(StorageConstants.Local.RefreshToken, result.Data.RefreshToken);
                // An empty image URL leaves any stored image key untouched rather than clearing
                // it.
                if (!string.IsNullOrEmpty(result.Data.UserImageURL))
                {
                    await localStorage.SetItemAsStringAsync(StorageConstants.Local.UserImageURL, result.Data.UserImageURL);
                }
                // The cast requires the registered provider to be a
                // LocalAuthenticationStateProvider; any other type throws InvalidCastException
                // here and in Logout.
                await ((LocalAuthenticationStateProvider)authenticationStateProvider).StateChangedAsync();
                httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", result.Data.Token);
                return await Response.SuccessAsync();
            }
            else
            {
                // On failure the server's messages are passed through, and no stored token or
                // header is changed.
                return await Response.FailAsync(result.Messages);
            }
        }

        public async Task<IResponse> Logout()
        {
            var user = await CurrentUser();
            await localStorage.RemoveItemAsync(StorageConstants.Local.AuthToken);
            await localStorage.RemoveItemAsync(StorageConstants.Local.RefreshToken);
            await localStorage.RemoveItemAsync(StorageConstants.Local.UserImageURL);
            ((LocalAuthenticationStateProvider)authenticationStateProvider).MarkUserAsLoggedOut();
            httpClient.DefaultRequestHeaders.Authorization = null;
            return await Response.SuccessAsync();
        }

        public async Task<string> RefreshToken()
        {
            var token = await localStorage.GetItemAsStringAsync(StorageConstants.Local.AuthToken);
            var refreshToken = await localStorage.GetItemAsStringAsync(StorageConstants.Local.RefreshToken);
            var response = await httpClient.PostAsJsonAsync(TokenRoutes.Refresh, new RefreshTokenRequest(token, refreshToken));
            var result = await response.ToResponseAsync<TokenResponse>();

            if (!result.Succeeded)
            {
                // Failure throws instead of returning a failed response, so callers of
                // RefreshToken, TryRefreshToken and TryForceRefreshToken must catch it; storage
                // and header still hold the old tokens.
                throw new ApplicationException("Algo saiu errado ao atulizar o token de acesso");
            }
            token = result.Data.Token;
            refreshToken = result.Data.RefreshToken;
            await localStorage.SetItemAsStringAsync(StorageConstants.Local.AuthToken, token);
            await localStorage.SetItemAsStringAsync(StorageConstants.Local.RefreshToken, refreshToken);
            httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", token);
            return token;
        }

        public async Task<string> TryForceRefreshToken()
        {
            // Without a refresh token there is nothing to refresh with, so an empty string is
            // returned.
            var isCurrentTokenNull = string.IsNullOrEmpty(await localStorage.GetItemAsync<string>(StorageConstants.Local.RefreshToken));
            if (isCurrentTokenNull)
            {
                return string.Empty;
            }
            var authState = await authenticationStateProvider.GetAuthenticationStateAsync();
            var expClaim = authState.User.FindFirst(c => c.Type.Equals("exp"))?.Value;
            // A missing exp claim yields a null string, which Convert.ToInt64 turns into 0, so
            // expiry reads as the Unix epoch and the refresh below runs.
            var exp = Convert.ToInt64(expClaim);
            var expTime = DateTimeOffset.FromUnixTimeSeconds(exp);
            var timeUTC = DateTime.UtcNow;
            var diff = expTime - timeUTC;
            // With exp 30 seconds from now, TotalMinutes is 0.5 and a refresh runs; with exp 10
            // minutes ahead, the result is empty. An already expired token gives a negative value
            // and also refreshes.
            if (diff.TotalMinutes <= 1)
            {
                return await RefreshToken();
            }
            return string.Empty;
        }

        public async Task<string> TryRefreshToken()
        {
            // Refreshes unconditionally, with none of the checks in TryForceRefreshToken; a
            // failure throws as in RefreshToken.
            return await RefreshToken();
        }
    }
}
