/*
 * Lists webhooks through the Pix service. The query is itself a ListarWebhooksRequest and is
 * passed on unchanged, and the service's result is rewrapped with its data and messages.
 */
using AutoMapper;
using MediatR;
using Microsoft.Extensions.Logging;
using ElleTra.Application.Interfaces.Context;
using ElleTra.Application.Interfaces.Services;
using ElleTra.Application.Models.Requests.PagPix;
using ElleTra.Application.Models.Responses.PagPix;
using ElleTra.Shared.Wrapper;

namespace ElleTra.Application.Features.CarteirasCobranca.Queries
{
    public class GetWebhooksQuery : ListarWebhooksRequest, IRequest<Response<WebhookListResponse>>
    {
    }

    internal class GetWebhooksHandler : IRequestHandler<GetWebhooksQuery, Response<WebhookListResponse>>
    {
        private readonly IPagPixService _pixService;

        public GetWebhooksHandler(IPagPixService pixService)
        {
            _pixService = pixService;
        }

        public async Task<Response<WebhookListResponse>> Handle(GetWebhooksQuery request, CancellationToken cancellationToken)
        {
            var response = await _pixService.ListarWebhooks(request);

            // A failed service call returns only its messages; on success the data and the same
            // messages are passed through.
            if (!response.Succeeded)
                return await Response<WebhookListResponse>.FailAsync(response.Messages);

            return await Response<WebhookListResponse>.SuccessAsync(response.Data, response.Messages);
        }
    }

}
