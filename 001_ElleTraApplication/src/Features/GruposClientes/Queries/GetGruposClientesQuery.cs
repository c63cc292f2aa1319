/*
 * Returns every client group not flagged Excluido, as DTOs, read through the cache key
 * "get-grupos-clientes" with a 30-day expiry. AddEditGrupoClienteHandler removes that same key
 * after each save so that edits show up here.
 */
using AutoMapper;
using MediatR;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using ElleTra.Application.Interfaces.Context;
using ElleTra.Application.Interfaces.Services;
using ElleTra.Application.Models.DTOs;
using ElleTra.Shared.Wrapper;

namespace ElleTra.Application.Features.GruposClientes.Queries
{
    public class GetGruposClientesQuery : IRequest<IResponse<List<GrupoClienteDto>>>
    {
    }
    internal class GetGruposClientesHandler(
        ICacheService cacheService,
        IMapper mapper,
        IElleTraContext repo,
        ILogger<GetGruposClientesHandler> logger)
        : RepoMapperCacheHandler(cacheService, mapper, repo, logger), IRequestHandler<GetGruposClientesQuery, IResponse<List<GrupoClienteDto>>>
    {
        public async Task<IResponse<List<GrupoClienteDto>>> Handle(GetGruposClientesQuery request, CancellationToken cancellationToken)
        {
            // Entities, not DTOs, are stored under the key, so the mapping below runs on every
            // call.
            var lista = await cacheService.GetOrSetDataAsync(
                "get-grupos-clientes",
                () => repo.GruposClientes.AsNoTracking().Where(x => !x.Excluido).ToListAsync(),
                DateTimeOffset.Now.AddDays(30)
                );

            return await Response<List<GrupoClienteDto>>.SuccessAsync(
                mapper.Map<List<GrupoClienteDto>>(lista)
                );
        }
    }
}
