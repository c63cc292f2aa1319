// Stand-in for the package Toolbelt.Blazor.HttpClientInterceptor, which the package registry here does not serve.
// It holds only the members that HttpInterceptorManager uses.
namespace Toolbelt.Blazor
{
    public delegate Task HttpClientInterceptorEventHandler(object sender, HttpClientInterceptorEventArgs e);

    public class HttpClientInterceptorEventArgs : EventArgs
    {
        public HttpClientInterceptorEventArgs(HttpRequestMessage request)
        {
            Request = request;
        }

        public HttpRequestMessage Request { get; }
    }

    public class HttpClientInterceptor
    {
        public event HttpClientInterceptorEventHandler BeforeSendAsync;
    }
}
