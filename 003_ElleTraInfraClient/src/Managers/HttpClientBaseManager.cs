/*
 * Sends JSON requests through a shared HttpClient and turns every reply into an IResponse result
 * that callers can check, with no exception for HTTP error statuses. Each of the POST, GET, DELETE
 * and PUT helpers follows the same path. A success status goes to the ToResponseAsync extension to
 * be read as a response. Any other status becomes a failed response whose message combines the
 * status code and reason phrase. A 401 also runs the session-expiry routine before that failure is
 * returned. Errors thrown by HttpClient itself, such as connection failures, are not caught here
 * and reach the caller.
 */
using Microsoft.AspNetCore.Components;
using ElleTra.Infra.Client.Extentions;
using ElleTra.Infra.Client.Managers.Authentication;
using ElleTra.Infra.Client.Services.Notifications;
using ElleTra.Shared.Wrapper;
using System.Net.Http.Json;
using System.Security;

namespace ElleTra.Infra.Client.Managers
{
    public class HttpClientBaseManager : IManager
    {
        private readonly HttpClient httpClient;
        private readonly NavigationManager navigationManager;
        private readonly IToastNotification toast;
        private readonly IAuthenticationManager authenticationManager;

        /// <summary>
        /// The four dependencies are stored once and shared by every helper, so derived managers
        /// such as UsuarioManager only pass them through.
        /// </summary>
        public HttpClientBaseManager(HttpClient httpClient, NavigationManager navigationManager, IToastNotification toast
            , IAuthenticationManager authenticationManager)
        {
            this.httpClient = httpClient;
            this.navigationManager = navigationManager;
            this.toast = toast;
            this.authenticationManager = authenticationManager;
        }

        public async Task<IResponse<T>> PostResponseAsync<T>(string url, object parameter)
        {
            var ret = await httpClient.PostAsJsonAsync(url, parameter);
            if (!ret.IsSuccessStatusCode)
            {
                if (ret.StatusCode == System.Net.HttpStatusCode.Unauthorized)
                {
                    await CareAboutUnauth();
                }
                // The message is the enum name followed by the server's reason phrase; for
                // example, a 404 usually gives "NotFound: Not Found".
                return await Response<T>.FailAsync($"{ret.StatusCode}: {ret.ReasonPhrase}");
            }
            return await ret.ToResponseAsync<T>();
        }

        /// <summary>
        /// Non-generic overload for endpoints whose reply carries no typed payload; apart from that
        /// it matches the generic version.
        /// </summary>
        public async Task<IResponse> PostResponseAsync(string url, object parameter)
        {
            var retHttp = await httpClient.PostAsJsonAsync(url, parameter);
            if (!retHttp.IsSuccessStatusCode)
            {
                if (retHttp.StatusCode == System.Net.HttpStatusCode.Unauthorized)
                {
                    await CareAboutUnauth();
                }
                return await Response.FailAsync($"{retHttp.StatusCode}: {retHttp.ReasonPhrase}");
            }
            return await retHttp.ToResponseAsync();
        }

        public async Task<IResponse<T>> GetResponseAsync<T>(string url)
        {
            // A GET has no body, so only the URL is needed; the status checks after it match the
            // POST helpers.
            var retHttp = await httpClient.GetAsync(url);

            if (!retHttp.IsSuccessStatusCode)
            {
                if (retHttp.StatusCode == System.Net.HttpStatusCode.Unauthorized)
                {
                    await CareAboutUnauth();
                }
                return await Response<T>.FailAsync($"{retHttp.StatusCode}: {retHttp.ReasonPhrase}");
            }
            return await retHttp.ToResponseAsync<T>();
        }

        public async Task<IResponse> DeleteResponseAsync(string url)
        {
            // DELETE returns the non-generic response, so callers learn only success or failure
            // and the messages.
            var retHttp = await httpClient.DeleteAsync(url);
            if (!retHttp.IsSuccessStatusCode)
            {
                if (retHttp.StatusCode == System.Net.HttpStatusCode.Unauthorized)
                {
                    await CareAboutUnauth();
                }
                return await Response.FailAsync($"{retHttp.StatusCode}: {retHttp.ReasonPhrase}");
            }
            return await retHttp.ToResponseAsync();
        }

        public async Task<IResponse<T>> PutResponseAsync<T>(string url, object parameter)
        {
            var retHttp = await httpClient.PutAsJsonAsync(url, parameter);
            if (!retHttp.IsSuccessStatusCode)
            {
                if (retHttp.StatusCode == System.Net.HttpStatusCode.Unauthorized)
                {
                    await CareAboutUnauth();
                }
                return await Response<T>.FailAsync($"{retHttp.StatusCode}: {retHttp.ReasonPhrase}");
            }
            return await retHttp.ToResponseAsync<T>();
        }

        /// <summary>
        /// Runs on any 401 in the order warning, logout, then navigation to the root path. The
        /// caller still gets the failed response afterwards, so its own error handling runs after
        /// the user has been moved away.
        /// </summary>
        private async Task CareAboutUnauth()
        {
            await toast.ShowWarning("Sua sessão expirou e foi desconectada.");
            await authenticationManager.Logout();
            navigationManager.NavigateTo("/");
        }
    }

}
