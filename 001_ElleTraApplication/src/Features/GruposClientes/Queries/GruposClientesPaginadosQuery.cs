/*
 * Returns one page of client groups not flagged Excluido, with the total match count. The caller's
 * filter and ordering are dynamic LINQ strings applied to the query before it runs.
 */
using AutoMapper;
using MediatR;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using ElleTra.Application.Interfaces.Context;
using ElleTra.Application.Interfaces.Services;
using ElleTra.Application.Models;
using ElleTra.Application.Models.DTOs;
using ElleTra.Shared.Wrapper;
using System.Linq.Dynamic.Core;

namespace ElleTra.Application.Features.GruposClientes.Queries
{
    public class GruposClientesPaginadosQuery : BasePagedQuery, IRequest<IResponse<ListaPaginada<GrupoClienteDto>>>
    {
    }
    internal class GruposClientesPAginadosHandler(
        ICacheService cacheService,
        IMapper mapper,
        IElleTraContext repo,
        ILogger<GruposClientesPAginadosHandler> logger)
        : RepoMapperCacheHandler(cacheService, mapper, repo, logger), IRequestHandler<GruposClientesPaginadosQuery, IResponse<ListaPaginada<GrupoClienteDto>>>

    {
        public async Task<IResponse<ListaPaginada<GrupoClienteDto>>> Handle(GruposClientesPaginadosQuery request, CancellationToken cancellationToken)
        {
            try
            {
                // Dynamic Where calls add further conditions to this one, so a search can never
                // bring back soft-deleted rows.
                var query = repo.GruposClientes.AsNoTracking().Where(x => !x.Excluido);
                ListaPaginada<GrupoClienteDto> ret = new();
                // Busca is parsed as a dynamic LINQ predicate and Ordenacao as an ordering, such
                // as "Nome desc"; empty or null strings skip them.
                if (!string.IsNullOrEmpty(request.Busca))
                    query = query.Where(request.Busca);
                if (!string.IsNullOrEmpty(request.Ordenacao))
                    query = query.OrderBy(request.Ordenacao);

                // Counted after filtering but before paging: with 42 matches, Skip 20 and Take 10,
                // Total is 42 and Itens holds 10.
                ret.Total = await query.CountAsync();

                // Paging applies only when both values are set; otherwise every match is returned.
                if (request.Skip.HasValue && request.Take.HasValue)
                    query = query.Skip(request.Skip.Value).Take(request.Take.Value);

                ret.Itens = mapper.Map<List<GrupoClienteDto>>(await query.ToListAsync());

                return await Response<ListaPaginada<GrupoClienteDto>>.SuccessAsync(ret);
            }
            catch (Exception ex)
            {

                // A malformed Busca or Ordenacao string fails when the query runs and ends up here
                // as the failure message.
                return await Response<ListaPaginada<GrupoClienteDto>>.FailAsync(ex.Message);
            }
        }
    }
}
