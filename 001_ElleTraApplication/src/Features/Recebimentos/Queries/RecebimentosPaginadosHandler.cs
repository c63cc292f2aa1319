/*
 * Serves a page of receipts along with their Usuario, Cliente and CaixaDestino, filtered and
 * ordered by dynamic LINQ strings from the request. Before paging, it computes both the row count
 * and the sum of Valor over all matching rows. It then applies Skip/Take and maps the page to
 * RecebimentoDto. Any exception is logged and returned as a failed response carrying its message.
 */
using AutoMapper;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using ElleTra.Application.Interfaces.Context;
using ElleTra.Application.Interfaces.Services;
using ElleTra.Application.Models;
using ElleTra.Application.Models.DTOs;
using ElleTra.Shared.Wrapper;
using System.Linq.Dynamic.Core;

namespace ElleTra.Application.Features.Recebimentos.Queries;

internal class RecebimentosPaginadosHandler(ICacheService cacheService, IMapper mapper, IElleTraContext repo, ILogger<RecebimentosPaginadosHandler> logger) : RepoMapperCacheHandler(cacheService, mapper, repo, logger), IRequestHandler<RecebimentosPaginadosQuery, IResponse<ListaPaginada<RecebimentoDto>>>
{
    public async Task<IResponse<ListaPaginada<RecebimentoDto>>> Handle(RecebimentosPaginadosQuery request, CancellationToken cancellationToken)
    {
        try
        {
            // The Include calls load the related Usuario, Cliente and CaixaDestino rows with each
            // receipt. AsNoTracking keeps the loaded entities out of change tracking.
            IQueryable<Domain.Entities.Recebimento> query = repo.Recebimentos.Include(x => x.Usuario).Include(x => x.Cliente).Include(x => x.CaixaDestino).AsNoTracking();

            ListaPaginada<RecebimentoDto> ret = new ListaPaginada<RecebimentoDto>();

            if (!string.IsNullOrEmpty(request.Busca))
                query = query.Where(request.Busca);

            if (!string.IsNullOrEmpty(request.Ordenacao))
                query = query.OrderBy(request.Ordenacao);

            ret.Total = await query.CountAsync();

            // Soma covers every filtered receipt, not just the page. For example, matches of 10,
            // 20 and 30 with Take 1 give Soma 60 and one item. For this reason it must run before
            // Skip/Take.
            ret.Soma = await query.SumAsync(x => x.Valor);

            // Paging applies only when both Skip and Take are set. Otherwise every filtered
            // receipt is loaded.
            if (request.Skip.HasValue && request.Take.HasValue)
                query = query.Skip(request.Skip.Value).Take(request.Take.Value);

            ret.Itens = mapper.Map<List<RecebimentoDto>>(await query.ToListAsync());

            return await Response<ListaPaginada<RecebimentoDto>>.SuccessAsync(ret);
        }
        catch (Exception ex)
        {
            logger.LogError(ex, "Erro ao buscar recebimentos paginados");
            // The caller receives only the exception message, while the log keeps the full
            // exception.
            return await Response<ListaPaginada<RecebimentoDto>>.FailAsync(ex.Message);    
        }
    }
}
