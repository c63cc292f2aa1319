/*
 * Returns every billing wallet as a DTO list, with no filtering, paging or caching. It reads
 * through a no-tracking query that includes Banco, CarteiraParaBaixaViaPix and DestinoConta.
 * Exceptions become a failed response carrying their message.
 */
using AutoMapper;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using ElleTra.Application.Interfaces.Context;
using ElleTra.Application.Interfaces.Services;
using ElleTra.Application.Models.DTOs;
using ElleTra.Domain.Entities;
using ElleTra.Shared.Wrapper;

namespace ElleTra.Application.Features.CarteirasCobranca.Queries;

/// <summary>
/// Implementação que obtém carteiras de cobranca
/// </summary>
public class TodasCarteirasCobrancaQuery : IRequest<IResponse<List<CarteiraCobrancaDto>>>
{
}

/// <summary>
/// Implementação que obtém carteiras de cobranca
/// </summary>
internal class TodasCarteirasCobrancaHandler : RepoMapperCacheHandler, IRequestHandler<TodasCarteirasCobrancaQuery, IResponse<List<CarteiraCobrancaDto>>>
{
    /// <summary>
    /// Construtor
    /// </summary>
    /// <param name="cacheService"></param>
    /// <param name="mapper"></param>
    /// <param name="repo"></param>
    /// <param name="logger"></param>
    public TodasCarteirasCobrancaHandler(
        ICacheService cacheService,
        IMapper mapper,
        IElleTraContext repo,
        ILogger<TodasCarteirasCobrancaHandler> logger)
        : base(cacheService, mapper, repo, logger) { }


    /// <summary>
    /// Implementação do metodo REST
    /// </summary>
    /// <param name="request"></param>
    /// <param name="cancellationToken"></param>
    /// <returns></returns>
    public async Task<IResponse<List<CarteiraCobrancaDto>>> Handle(
        TodasCarteirasCobrancaQuery request,
        CancellationToken cancellationToken)
    {
        try
        {
            // Same includes as the paginated query, so both build DTOs from the same loaded data;
            // AsNoTracking is used because nothing is modified.
            var ret = await repo.CarteirasCobranca
                .AsNoTracking()
                .Include(x => x.Banco)
                .Include(x => x.CarteiraParaBaixaViaPix)
                .Include(x => x.DestinoConta)
                .ToListAsync();

            // Mapping happens in memory after ToListAsync; an empty table yields a successful
            // response with an empty list.
            return await Response<List<CarteiraCobrancaDto>>.SuccessAsync(
                mapper.Map<List<CarteiraCobrancaDto>>(ret)
            );
        }

        catch (Exception e)
        {
            return await Response<List<CarteiraCobrancaDto>>.FailAsync(e.Message);
        }
    }
}
