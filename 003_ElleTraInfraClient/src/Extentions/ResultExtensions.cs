/*
 * Reads an HTTP answer's body as the API's Response wrapper, with or without data, and returns it
 * as IResponse whatever the status code.
 */
using ElleTra.Shared.Wrapper;
using System.Net.Http.Json;

namespace ElleTra.Infra.Client.Extentions
{
    /// <summary>
    /// Reads the API's Response JSON from an HTTP answer.
    /// </summary>
    public static class ResultExtensions
    {
        public static async Task<IResponse<T>> ToResponseAsync<T>(this HttpResponseMessage response)
        {
            // Null when the body is the JSON literal null.
            return await response.Content.ReadFromJsonAsync<Response<T>>();
        }

        public static async Task<IResponse> ToResponseAsync(this HttpResponseMessage response)
        {
            return await response.Content.ReadFromJsonAsync<Response>();
        }
    }
}
