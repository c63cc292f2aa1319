/*
 * Registers a webhook through the PagPix service, then marks the matching carteira de cobrança as
 * configured. The remote call comes first, and if it fails nothing is changed locally. After a
 * successful save, the carteira's cache entry is evicted so the next read picks up the new flag.
 */
using MediatR;
using ElleTra.Application.Interfaces.Context;
using ElleTra.Application.Interfaces.Services;
using ElleTra.Application.Models.Requests.PagPix;
using ElleTra.Shared.Wrapper;

namespace ElleTra.Application.Features.CarteirasCobranca.Commands.ConfigWebhook
{
    /// <summary>
    /// The command is itself an AdicionarWebhookRequest, so it is passed straight to the service.
    /// </summary>
    public class ConfigWebhookCommand : AdicionarWebhookRequest, IRequest<IResponse>
    {

    }

    internal class ConfigWebhookHandler : IRequestHandler<ConfigWebhookCommand, IResponse>
    {
        private readonly IPagPixService pagPixService;
        private readonly IElleTraContext repo;
        private readonly ICacheService cacheService;

        public ConfigWebhookHandler(IPagPixService pagPixService, IElleTraContext repo, ICacheService cacheService)
        {
            this.pagPixService = pagPixService;
            this.repo = repo;
            this.cacheService = cacheService;
        }
        public async Task<IResponse> Handle(ConfigWebhookCommand request, CancellationToken cancellationToken)
        {
            var response = await pagPixService.AdicionarWebhook(request);
            if (!response.Succeeded)
            {
                return await Response.FailAsync(response.Messages);
            }

            // A missing carteira is not treated as an error: the remote webhook stays registered
            // and success is still returned.
            var carteira = await repo.CarteirasCobranca.FindAsync(request.CarteiraCobrancaId);

            if (carteira is not null)
            {
                carteira.WebhookConfigurado = true;
                await repo.SaveChangesAsync(cancellationToken);
                // The same "get-carteira-cob_{Id}" key is evicted by the other carteira handlers,
                // and this happens only after the save succeeds.
                cacheService.Remove($"get-carteira-cob_{carteira.Id}");
            }

            return await Response.SuccessAsync("Webhook configurado com sucesso.");
        }
    }
}
