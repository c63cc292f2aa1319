/*
 * Hooks a handler into the Toolbelt HttpClientInterceptor that runs before each outgoing request
 * and tries to refresh the access token. RegisterEvent subscribes and DisposeEvent unsubscribes,
 * and the two calls must be paired. When a refresh yields a token, the request gets a Bearer
 * header. When anything in the refresh path throws, the user is logged out and sent to the root
 * page.
 */
using ElleTra.Infra.Client.Managers.Authentication;
using ElleTra.Infra.Client.Services.Notifications;
using Toolbelt.Blazor;

namespace ElleTra.Infra.Client.Managers.Interceptors
{
    public class HttpInterceptorManager : IHttpInterceptorManager
    {
        private readonly HttpClientInterceptor interceptor;
        private readonly IAuthenticationManager authenticationManager;
        private readonly NavigationManager navigationManager;
        private readonly IToastNotification toast;

        public HttpInterceptorManager(HttpClientInterceptor interceptor, IAuthenticationManager authenticationManager, NavigationManager navigationManager, IToastNotification snackbar)
        {
            this.interceptor = interceptor;
            this.authenticationManager = authenticationManager;
            this.navigationManager = navigationManager;
            this.toast = snackbar;
        }

        /// <summary>
        /// This removes one subscription of the handler. Two RegisterEvent calls need two
        /// DisposeEvent calls before the handler stops running.
        /// </summary>
        public void DisposeEvent()
        {
            interceptor.BeforeSendAsync -= InterceptBeforeHttpAsync;
        }

        public async Task InterceptBeforeHttpAsync(object sender, HttpClientInterceptorEventArgs e)
        {
            var absolutePath = e.Request.RequestUri.AbsolutePath;
            // The check is a case-sensitive substring test. For example,
            // "/api/identity/token/refresh" is sent untouched, while "/api/Token" still goes
            // through the refresh.
            if (!absolutePath.Contains("token") && !absolutePath.Contains("accounts"))
            {
                try
                {
                    var token = await authenticationManager.TryRefreshToken();
                    // A null or empty result leaves any Authorization header the request already
                    // had.
                    if (!string.IsNullOrEmpty(token))
                    {
                        await toast.ShowInfo("Token de acesso atualizado.");
                        e.Request.Headers.Authorization =
                            new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", token);
                    }
                }
                catch (Exception ex)
                {
                    // Any exception from the refresh, the toast or the header update ends the
                    // session. The user is warned, logged out and navigated to "/" with no forced
                    // reload and no history replacement.
                    Console.WriteLine(ex.Message);
                    await toast.ShowWarning("Sua sessão foi desconectada.");
                    await authenticationManager.Logout();
                    navigationManager.NavigateTo("/", false,false);
                }
            }
        }

        public void RegisterEvent()
        {
            interceptor.BeforeSendAsync += InterceptBeforeHttpAsync;
        }
    }
}
