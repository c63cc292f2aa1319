/*
 * Returns one page of user groups with the total match count. Filtering and ordering come from
 * dynamic LINQ strings on the request.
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

namespace ElleTra.Application.Features.GruposUsuarios.Queries
{
    public class GruposUsuariosPaginadosQuery : BasePagedQuery, IRequest<IResponse<ListaPaginada<GrupoUsuarioDto>>>
    {
    }
    internal class GruposUsuariosPaginadosHandler(
        ICacheService cacheService,
        IMapper mapper,
        IElleTraContext repo,
        ILogger<GruposUsuariosPaginadosHandler> logger)
        : RepoMapperCacheHandler(cacheService, mapper, repo, logger), IRequestHandler<GruposUsuariosPaginadosQuery, IResponse<ListaPaginada<GrupoUsuarioDto>>>

    {
        public async Task<IResponse<ListaPaginada<GrupoUsuarioDto>>> Handle(GruposUsuariosPaginadosQuery request, CancellationToken cancellationToken)
        {
            try
            {
                // Unlike the client-group version, no Excluido filter is applied, so every row is
                // eligible.
                var query = repo.GruposUsuarios.AsNoTracking();
                ListaPaginada<GrupoUsuarioDto> ret = new();
                // Busca is a dynamic LINQ predicate and Ordenacao an ordering string; empty values
                // leave the query unchanged.
                if (!string.IsNullOrEmpty(request.Busca))
                    query = query.Where(request.Busca);
                if (!string.IsNullOrEmpty(request.Ordenacao))
                    query = query.OrderBy(request.Ordenacao);

                // Counted before Skip and Take: with 15 matches, Skip 10 and Take 10, Total is 15
                // and Itens has 5.
                ret.Total = await query.CountAsync();

                // Without both Skip and Take, all matches are returned in one list.
                if (request.Skip.HasValue && request.Take.HasValue)
                    query = query.Skip(request.Skip.Value).Take(request.Take.Value);

                ret.Itens = mapper.Map<List<GrupoUsuarioDto>>(await query.ToListAsync());

                return await Response<ListaPaginada<GrupoUsuarioDto>>.SuccessAsync(ret);
            }
            catch (Exception ex)
            {

                // A dynamic expression that fails to parse or run is returned here as a failure
                // message.
                return await Response<ListaPaginada<GrupoUsuarioDto>>.FailAsync(ex.Message);
            }
        }
    }
}
