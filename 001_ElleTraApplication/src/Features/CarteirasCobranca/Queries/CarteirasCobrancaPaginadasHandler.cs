/*
 * Returns one page of billing wallets as DTOs, plus the total match count. Filtering and ordering
 * arrive as strings parsed by System.Linq.Dynamic.Core, so callers pass expressions over
 * CarteiraCobranca's properties. The count is taken after filtering but before paging, and the
 * page is cut only when both Skip and Take are given. Exceptions, including malformed expressions,
 * become a failed response.
 */
using AutoMapper;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using ElleTra.Application.Interfaces.Context;
using ElleTra.Application.Interfaces.Services;
using ElleTra.Application.Models;
using ElleTra.Application.Models.DTOs;
using ElleTra.Domain.Entities;
using ElleTra.Shared.Wrapper;
using System.Linq.Dynamic.Core;

namespace ElleTra.Application.Features.CarteirasCobranca.Queries;

/// <summary>
/// Implementação que obtém uma lista de carteiras de cobranca
/// </summary>
internal class CarteirasCobrancaPaginadasHandler : RepoMapperCacheHandler, IRequestHandler<CarteirasCobrancaPaginadasQuery, IResponse<ListaPaginada<CarteiraCobrancaDto>>>
{
    /// <summary>
    /// Construtor
    /// </summary>
    /// <param name="cacheService"></param>
    /// <param name="mapper"></param>
    /// <param name="repo"></param>
    /// <param name="logger"></param>
    public CarteirasCobrancaPaginadasHandler(
        ICacheService cacheService,
        IMapper mapper,
        IElleTraContext repo,
        ILogger<CarteirasCobrancaPaginadasHandler> logger)
        : base(cacheService, mapper, repo, logger) { }


    /// <summary>
    /// Implementação do metodo REST
    /// </summary>
    /// <param name="request"></param>
    /// <param name="cancellationToken"></param>
    /// <returns></returns>
    public async Task<IResponse<ListaPaginada<CarteiraCobrancaDto>>> Handle(
        CarteirasCobrancaPaginadasQuery request,
        CancellationToken cancellationToken)
    {
        try
        {
            // Read-only query with Banco, CarteiraParaBaixaViaPix and DestinoConta loaded, so they
            // are present when the entities are mapped to DTOs.
            IQueryable<CarteiraCobranca> query = repo.CarteirasCobranca
                .AsNoTracking()
                .Include(x => x.Banco)
                .Include(x => x.CarteiraParaBaixaViaPix)
                .Include(x => x.DestinoConta);

            var ret = new ListaPaginada<CarteiraCobrancaDto>();

            if (!string.IsNullOrEmpty(request.Busca))
            {
                // The dynamic LINQ parser turns Busca into a predicate; an expression it cannot
                // parse throws and lands in the catch.
                query = query.Where(request.Busca);
            }

            if (!string.IsNullOrEmpty(request.Ordenacao))
            {
                // Ordering string, for example "Id desc"; when it is empty, the query is left
                // unordered.
                query = query.OrderBy(request.Ordenacao);
            }

            // Counted before Skip/Take, so Total is the full filtered count, for example 57 while
            // a page holds 10.
            ret.Total = await query.CountAsync();

            // Both values are needed: Skip 20 with Take 10 returns matches 21 to 30, and if either
            // is null every match is returned.
            if ((request.Skip is not null) && (request.Take is not null))
            {
                query = query.Skip((int)request.Skip!).Take((int)request.Take!);
            }

            ret.Itens = mapper.Map<List<CarteiraCobrancaDto>>(await query.ToListAsync());

            return await Response<ListaPaginada<CarteiraCobrancaDto>>.SuccessAsync(ret);
        }

        catch (Exception e)
        {
            return await Response<ListaPaginada<CarteiraCobrancaDto>>.FailAsync(e.Message);
        }
    }
}
