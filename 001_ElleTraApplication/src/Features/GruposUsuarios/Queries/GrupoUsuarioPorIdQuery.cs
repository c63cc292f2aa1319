/*
 * Fetches a single user group by Id as a read-only DTO, or returns a failure message when none
 * exists.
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
    public class GrupoUsuarioPorIdQuery : IRequest<IResponse<GrupoUsuarioDto>>
    {
        public int Id { get; set; }
        public GrupoUsuarioPorIdQuery(int id)
        {
            Id = id;
        }
        /// <summary>
        /// The handler is nested in the query class, which is why its logger type names it through
        /// GrupoUsuarioPorIdQuery.
        /// </summary>
        internal class GrupoUsuarioPorIdHandler(
            ICacheService cacheService,
            IMapper mapper,
            IElleTraContext repo,
            ILogger<GrupoUsuarioPorIdQuery.GrupoUsuarioPorIdHandler> logger)
            : RepoMapperCacheHandler(cacheService, mapper, repo, logger), IRequestHandler<GrupoUsuarioPorIdQuery, IResponse<GrupoUsuarioDto>>
        {
            public async Task<IResponse<GrupoUsuarioDto>> Handle(GrupoUsuarioPorIdQuery request, CancellationToken cancellationToken)
            {
                // AsNoTracking suits this read-only lookup; there is no Excluido filter and no
                // try, so database errors reach the caller.
                var grupo = await repo.GruposUsuarios.AsNoTracking().FirstOrDefaultAsync(x => x.Id == request.Id);
                if (grupo == null)
                {
                    return await Response<GrupoUsuarioDto>.FailAsync($"Nenhum Grupo de Usuario encontrado com ID: {request.Id}");
                }
                var ret = mapper.Map<GrupoUsuarioDto>(grupo);

                return await Response<GrupoUsuarioDto>.SuccessAsync(ret);
            }
        }
    }
}
