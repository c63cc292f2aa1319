/*
 * Calls the Efí Pix webhook endpoints through the typed HttpClient whose base address AddBancos
 * sets, and turns each reply into the shared Response wrapper. All three public methods go through
 * Enviar. Enviar sends one request, parses any JSON body and returns either that object or a list
 * of error messages, never both. Network, timeout and parse failures come back as messages, not as
 * exceptions.
 */
using System.Net.Http.Json;
using System.Text.Json;
using System.Text.Json.Nodes;
using ElleTra.Application.Interfaces.Services;
using ElleTra.Application.Models.Requests.PagPix;
using ElleTra.Application.Models.Responses.PagPix;
using ElleTra.Shared.Wrapper;

namespace ElleTra.Server.Services.Bancos;

/// <summary>
/// Client of the Efí Pix REST API (base URL in the setting Bancos:EfiUrl): the webhook of a Pix key.
/// </summary>
public class EfiPixService(HttpClient http) : IPagPixService
{
    public async Task<IResponse> AdicionarWebhook(AdicionarWebhookRequest request)
    {
        // The key is escaped as a single path segment, so an e-mail or phone key with '@' or '+'
        // stays in the route; the path has no leading slash and stays under the base address.
        var (_, erros) = await Enviar(HttpMethod.Put, $"v2/webhook/{Uri.EscapeDataString(request.Chave ?? "")}", new { webhookUrl = request.WebhookURL });
        return erros != null ? await Response.FailAsync(erros) : await Response.SuccessAsync();
    }

    public async Task<IResponse> RemoverWebhook(RemoverWebhookRequest request)
    {
        var (_, erros) = await Enviar(HttpMethod.Delete, $"v2/webhook/{Uri.EscapeDataString(request.Chave ?? "")}");
        return erros != null ? await Response.FailAsync(erros) : await Response.SuccessAsync();
    }

    public async Task<IResponse<WebhookListResponse>> ListarWebhooks(ListarWebhooksRequest request)
    {
        // The DateTimeOffset takes its offset from the DateTime's Kind: zero for Utc, the
        // machine's local offset otherwise. "o" writes ISO 8601 with that offset, and escaping
        // keeps a '+' in the offset from being read as a space.
        string inicio = Uri.EscapeDataString(new DateTimeOffset(request.DataInicio).ToString("o"));
        string fim = Uri.EscapeDataString(new DateTimeOffset(request.DataFim).ToString("o"));

        var (json, erros) = await Enviar(HttpMethod.Get, $"v2/webhook?inicio={inicio}&fim={fim}");
        if (erros != null)
            return await Response<WebhookListResponse>.FailAsync(erros);

        return await Response<WebhookListResponse>.SuccessAsync(json.Deserialize<WebhookListResponse>(JsonSerializerOptions.Web));
    }

    /// <summary>
    /// Sends one call; on failure gives Efí's message ({"nome","mensagem"}) instead.
    /// </summary>
    private async Task<(JsonObject Json, List<string> Erros)> Enviar(HttpMethod metodo, string uri, object corpo = null)
    {
        try
        {
            using var requisicao = new HttpRequestMessage(metodo, uri) { Content = corpo == null ? null : JsonContent.Create(corpo) };
            using var resposta = await http.SendAsync(requisicao);
            var texto = await resposta.Content.ReadAsStringAsync();
            // The body is read before the status is checked, so failures can be explained. An
            // empty body or JSON that isn't an object gives null, while text that isn't JSON
            // throws JsonException, handled below.
            var json = string.IsNullOrWhiteSpace(texto) ? null : JsonNode.Parse(texto) as JsonObject;

            if (resposta.IsSuccessStatusCode)
                return (json, null);

            // Uses Efí's "mensagem" when present; otherwise the status line stands in, e.g. "Efí
            // respondeu 404 Not Found".
            var mensagem = (string)json?["mensagem"];
            return (null, [mensagem ?? $"Efí respondeu {(int)resposta.StatusCode} {resposta.ReasonPhrase}"]);
        }
        catch (Exception e) when (e is HttpRequestException or TaskCanceledException or JsonException)
        {
            // Only these three exception types become a message; any other reaches the caller.
            return (null, [$"Falha na comunicação com a Efí: {e.Message}"]);
        }
    }
}
