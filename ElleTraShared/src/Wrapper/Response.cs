/*
 * Factory helpers build success or failure results; each Async form wraps the same object in an
 * already completed task.
 */
namespace ElleTra.Shared.Wrapper
{
    public class Response : IResponse
    {
        /// <summary>
        /// Starts as an empty list, so results made without a message never have null Messages;
        /// overloads taking a list keep the caller's own list instance, and a null one leaves
        /// Messages null.
        /// </summary>
        public List<string> Messages { get; set; } = new();

        public bool Succeeded { get; set; }

        public static IResponse Fail() => new Response { Succeeded = false };

        public static IResponse Fail(string message) => new Response { Succeeded = false, Messages = new List<string> { message } };

        public static IResponse Fail(List<string> messages) => new Response { Succeeded = false, Messages = messages };

        /// <summary>
        /// Task.FromResult returns a finished task; nothing runs asynchronously.
        /// </summary>
        public static Task<IResponse> FailAsync() => Task.FromResult(Fail());

        public static Task<IResponse> FailAsync(string message) => Task.FromResult(Fail(message));

        public static Task<IResponse> FailAsync(List<string> messages) => Task.FromResult(Fail(messages));

        public static IResponse Success() => new Response { Succeeded = true };

        public static IResponse Success(string message) => new Response { Succeeded = true, Messages = new List<string> { message } };

        public static Task<IResponse> SuccessAsync() => Task.FromResult(Success());

        public static Task<IResponse> SuccessAsync(string message) => Task.FromResult(Success(message));
    }

    /// <summary>
    /// Each new static hides the base factory with the same parameters, so calls through
    /// Response&lt;T&gt; return Response&lt;T&gt;, not IResponse.
    /// </summary>
    public class Response<T> : Response, IResponse<T>
    {
        /// <summary>
        /// Stays default for T on every Fail and on the parameterless Success.
        /// </summary>
        public T Data { get; set; }

        public new static Response<T> Fail() => new() { Succeeded = false };

        public new static Response<T> Fail(string message) => new() { Succeeded = false, Messages = new List<string> { message } };

        public new static Response<T> Fail(List<string> messages) => new() { Succeeded = false, Messages = messages };

        public new static Task<Response<T>> FailAsync() => Task.FromResult(Fail());

        public new static Task<Response<T>> FailAsync(string message) => Task.FromResult(Fail(message));

        public new static Task<Response<T>> FailAsync(List<string> messages) => Task.FromResult(Fail(messages));

        public new static Response<T> Success() => new() { Succeeded = true };

        /// <summary>
        /// For T = string, Response&lt;string&gt;.Success("x") binds here and sets Data, not
        /// Messages, because an applicable method of the derived class wins over the inherited
        /// Success(string).
        /// </summary>
        public static Response<T> Success(T data) => new() { Succeeded = true, Data = data };

        public static Response<T> Success(T data, string message) => new() { Succeeded = true, Data = data, Messages = new List<string> { message } };

        public static Response<T> Success(T data, List<string> messages) => new() { Succeeded = true, Data = data, Messages = messages };

        public new static Task<Response<T>> SuccessAsync() => Task.FromResult(Success());

        public static Task<Response<T>> SuccessAsync(T data) => Task.FromResult(Success(data));

        public static Task<Response<T>> SuccessAsync(T data, string message) => Task.FromResult(Success(data, message));

        public static Task<Response<T>> SuccessAsync(T data, List<string> messages) => Task.FromResult(Success(data, messages));
    }
}
