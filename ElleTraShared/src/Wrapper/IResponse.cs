/*
 * Read-only result contract; the generic form adds Data.
 */
namespace ElleTra.Shared.Wrapper
{
    public interface IResponse
    {
        List<string> Messages { get; }

        bool Succeeded { get; }
    }

    /// <summary>
    /// Because T is out, an IResponse&lt;string&gt; converts to IResponse&lt;object&gt;.
    /// </summary>
    public interface IResponse<out T> : IResponse
    {
        T Data { get; }
    }
}
