/*
 * Returns every user group as DTOs, read straight from the database without caching, filtering or
 * paging, and turns any exception into a failure message.
 */
using AutoMapper;
using MediatR;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using ElleTra.Application.Interfaces.Context;
using ElleTra.Application.Interfaces.Services;
using ElleTra.Application.Models.DTOs;
using ElleTra.Shared.Wrapper;

namespace ElleTra.Application.Features.GruposUsuarios.Queries
{
    public class TodosGruposUsuariosQuery : IRequest<IResponse<List<GrupoUsuarioDto>>>
    {
    }
    internal class TodosGruposUsuariosHandler(
        ICacheService cacheService,
        IMapper mapper,
        IElleTraContext repo,
        ILogger<TodosGruposUsuariosHandler> logger)
        : RepoMapperCacheHandler(cacheService, mapper, repo, logger), IRequestHandler<TodosGruposUsuariosQuery, IResponse<List<GrupoUsuarioDto>>>
    {
        public async Task<IResponse<List<GrupoUsuarioDto>>> Handle(TodosGruposUsuariosQuery request, CancellationToken cancellationToken)
        {
            try
            {
                // Every row is loaded untracked, including any flagged Excluido if the entity has
                // such a flag.
                var lista = await repo.GruposUsuarios.AsNoTracking().ToListAsync();
                return await Response<List<GrupoUsuarioDto>>.SuccessAsync(
                    mapper.Map<List<GrupoUsuarioDto>>(lista)
                );
            }
            catch (Exception ex)
            {
                return await Response<List<GrupoUsuarioDto>>.FailAsync(ex.Message);
            }
        }
    }
}
