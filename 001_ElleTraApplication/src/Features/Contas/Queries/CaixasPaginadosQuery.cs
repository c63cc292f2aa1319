/*
 * Returns one page of local cash boxes that are not marked excluded, with their bank loaded and
 * mapped to ContaDto. The request may add a filter and an ordering as text, which
 * System.Linq.Dynamic.Core parses into the query. Paging is applied after the total is counted.
 */
using AutoMapper;
using MediatR;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using ElleTra.Application.Interfaces.Context;
using ElleTra.Application.Interfaces.Services;
using ElleTra.Application.Models;
using ElleTra.Application.Models.DTOs;
using ElleTra.Domain.Entities;
using ElleTra.Domain.Enums;
using ElleTra.Shared.Wrapper;
using System.Linq.Dynamic.Core;

namespace ElleTra.Application.Features.Contas.Queries
{
    public class CaixasPaginadosQuery : BasePagedQuery, IRequest<IResponse<ListaPaginada<ContaDto>>>
    {
        public CaixasPaginadosQuery()
        {
        }
    }

    internal class CaixasPaginadosHandler(ICacheService cacheService, IMapper mapper, IElleTraContext repo, ILogger<CaixasPaginadosHandler> logger) : RepoMapperCacheHandler(cacheService, mapper, repo, logger), IRequestHandler<CaixasPaginadosQuery, IResponse<ListaPaginada<ContaDto>>>
    {
        public async Task<IResponse<ListaPaginada<ContaDto>>> Handle(CaixasPaginadosQuery request, CancellationToken cancellationToken)
        {
            var query = repo.Contas.AsNoTracking().Include(x => x.Banco).Where(x => x.Tipo == TipoConta.CaixaLocal && !x.Excluido);

            var ret = new ListaPaginada<ContaDto>();

            if (!string.IsNullOrEmpty(request.Busca))
            {
                query = query.Where(request.Busca);
            }

            if (!string.IsNullOrEmpty(request.Ordenacao))
            {
                query = query.OrderBy(request.Ordenacao);
            }

            // Counting before Skip/Take makes Total the size of the whole filtered set, so a
            // client can work out the page count.
            ret.Total = await query.CountAsync();

            // Paging needs both values. With Skip 20 and Take 10, items 21 to 30 are returned; if
            // either value is missing, every match is returned.
            if (request.Skip.HasValue && request.Take.HasValue)
            {
                query = query.Skip(request.Skip.Value).Take(request.Take.Value);
            }

            ret.Itens = mapper.Map<List<ContaDto>>(await query.ToListAsync());

            return await Response<ListaPaginada<ContaDto>>.SuccessAsync(ret);
        }
    }
}
