/*
 * Pairs RegisterEvent with DisposeEvent around InterceptBeforeHttpAsync, a handler taking
 * Toolbelt.Blazor HttpClientInterceptorEventArgs.
 */
using Toolbelt.Blazor;

namespace ElleTra.Infra.Client.Managers.Interceptors;

public interface IHttpInterceptorManager : IManager
{
    void RegisterEvent();

    Task InterceptBeforeHttpAsync(object sender, HttpClientInterceptorEventArgs e);

    void DisposeEvent();
}
