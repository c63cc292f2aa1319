/*
 * Flags the given titles as printed, looking each one up by id and saving all changes in one call.
 */
using AutoMapper;
using MediatR;
using Microsoft.Extensions.Logging;
using ElleTra.Application.Interfaces.Context;
using ElleTra.Application.Interfaces.Services;
using ElleTra.Shared.Wrapper;

namespace ElleTra.Application.Features.Faturas.Commands;

public class MarcarFaturasComoImpressasCommand : IRequest<IResponse>
{
    public int[] TitulosIds { get; set; }
}

internal class MarcarFaturasComoImpressasHandler : RepoMapperCacheHandler, IRequestHandler<MarcarFaturasComoImpressasCommand, IResponse>
{
    public MarcarFaturasComoImpressasHandler(ICacheService cacheService, IMapper mapper, IElleTraContext repo, ILogger<RepoMapperCacheHandler> logger) : base(cacheService, mapper, repo, logger)
    {
    }

    public async Task<IResponse> Handle(MarcarFaturasComoImpressasCommand request, CancellationToken cancellationToken)
    {
        var faturas = request.TitulosIds.ToList();

        // An empty id list returns a failure with no message.
        if (!faturas.Any())
        {
            return await Response.FailAsync();
        }

        foreach (var id in faturas)
        {
            // Find can return an entity the context already tracks without querying. Ids with no
            // matching title are skipped, so the handler reports success even if nothing matched.
            var fatura = repo.Titulos.Find(id);
            if (fatura != null)
            {
                fatura.Impresso = true;
            }
        }

        // One save commits every flag set in the loop.
        await repo.SaveChangesAsync();

        return await Response.SuccessAsync();
    }
}
