/*
 * Webhook contract: AdicionarWebhook, RemoverWebhook and ListarWebhooks each take their own
 * request model; only the listing carries data back.
 */
using ElleTra.Application.Models.Requests.PagPix;
using ElleTra.Application.Models.Responses.PagPix;
using ElleTra.Shared.Wrapper;

namespace ElleTra.Application.Interfaces.Services;

public interface IPagPixService
{
    Task<IResponse> AdicionarWebhook(AdicionarWebhookRequest request);

    Task<IResponse> RemoverWebhook(RemoverWebhookRequest request);

    Task<IResponse<WebhookListResponse>> ListarWebhooks(ListarWebhooksRequest request);
}
