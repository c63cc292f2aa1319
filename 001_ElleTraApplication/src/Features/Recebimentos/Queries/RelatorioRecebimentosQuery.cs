/*
 * Produces a receipts report as a byte array by passing the request model straight to the report
 * service. The handler adds only error wrapping: any exception's message is returned as a failed
 * response and is not logged.
 */
using AutoMapper;
using Microsoft.Extensions.Logging;
using ElleTra.Application.Interfaces.Context;
using ElleTra.Application.Interfaces.Services;
using ElleTra.Application.Models.Requests;
using ElleTra.Domain.Entities;
using ElleTra.Shared.Wrapper;

namespace ElleTra.Application.Features.Recebimentos.Queries;

public class RelatorioRecebimentosQuery : IRequest<IResponse<byte[]>>
{
    public RelatorioRecebimentosRequest Model { get; set; }
}

internal class RelatorioRecebimentosHandler(ICacheService cacheService, IMapper mapper, IElleTraContext repo, IServicoRelatorio servicoRelatorio, ILogger<RelatorioRecebimentosHandler> logger) : RepoMapperCacheHandler(cacheService, mapper, repo, logger), IRequestHandler<RelatorioRecebimentosQuery, IResponse<byte[]>>
{
    public async Task<IResponse<byte[]>> Handle(RelatorioRecebimentosQuery request, CancellationToken cancellationToken)
    {
        try
        {
            // Model is passed through unchanged, so checking its contents, including a null Model,
            // is left to the report service.
            var arquivo = await servicoRelatorio.GerarRelatorioRecebimentos(request.Model);
            return await Response<byte[]>.SuccessAsync(arquivo);
        }
        catch (Exception ex)
        {
            return await Response<byte[]>.FailAsync(ex.Message);
        }
    }
}
