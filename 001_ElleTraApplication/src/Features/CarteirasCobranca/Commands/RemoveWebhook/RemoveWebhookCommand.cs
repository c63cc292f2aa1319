/*
 * Removes a carteira de cobrança's webhook through the PagPix service, then clears the carteira's
 * WebhookConfigurado flag and evicts its cache entry. The remote removal must succeed first,
 * otherwise nothing is changed locally. The handler returns true along with a success message.
 */
using MediatR;
using ElleTra.Application.Interfaces.Context;
using ElleTra.Application.Interfaces.Services;
using ElleTra.Application.Models.Requests.PagPix;
using ElleTra.Shared.Wrapper;

namespace ElleTra.Application.Features.CarteirasCobranca.Commands.RemoveWebhook
{
    public class RemoveWebhookCommand : RemoverWebhookRequest, IRequest<IResponse<bool>>
    {
        
    }

    /// <summary>
    /// Mirrors ConfigWebhookHandler, except that it sets the flag to false.
    /// </summary>
    internal class RemoveWebhookHandler : IRequestHandler<RemoveWebhookCommand, IResponse<bool>>
    {
        private readonly IPagPixService pagPixService;
        private readonly IElleTraContext repo;
        private readonly ICacheService cacheService;

        public RemoveWebhookHandler(IPagPixService pagPixService, IElleTraContext repo, ICacheService cacheService)
        {
            this.pagPixService = pagPixService;
            this.repo = repo;
            this.cacheService = cacheService;
        }

        public async Task<IResponse<bool>> Handle(RemoveWebhookCommand request, CancellationToken cancellationToken)
        {
            var response = await pagPixService.RemoverWebhook(request);
            if (!response.Succeeded)
            {
                return await Response<bool>.FailAsync(response.Messages);
            }

            // This FindAsync overload takes the key array plus the token, so cancellation also
            // reaches the lookup.
            var carteira = await repo.CarteirasCobranca.FindAsync(new object[] { request.CarteiraCobrancaId }, cancellationToken);

            // When no carteira matches, success is still returned because the remote removal
            // already happened.
            if(carteira is not null)
            {
                carteira.WebhookConfigurado = false;
                await repo.SaveChangesAsync(cancellationToken);
                cacheService.Remove($"get-carteira-cob_{carteira.Id}");
            }

            return await Response<bool>.SuccessAsync(true, "Webhook removido com sucesso.");
        }
    }
}
