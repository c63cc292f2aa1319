/*
 * Fetches a single client group by Id and returns it as a DTO, or a failure message when no row
 * matches.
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
    public class ObterGrupoClienteQuery : IRequest<IResponse<GrupoClienteDto>>
    {
        /// <summary>
        /// Despite its name, this value is compared with the group's own Id in the handler.
        /// </summary>
        public int ClienteId { get; set; }
        public ObterGrupoClienteQuery(int clienteId)
        {
            ClienteId = clienteId;
        }
    }
    internal class ObterGrupoClienteHandler(
        ICacheService cacheService,
        IMapper mapper,
        IElleTraContext repo,
        ILogger<ObterGrupoClienteHandler> logger)
        : RepoMapperCacheHandler(cacheService, mapper, repo, logger), IRequestHandler<ObterGrupoClienteQuery, IResponse<GrupoClienteDto>>
    {
        public async Task<IResponse<GrupoClienteDto>> Handle(ObterGrupoClienteQuery request, CancellationToken cancellationToken)
        {
            // There is no Excluido filter, so soft-deleted groups are still found, and there is no
            // try, so database errors propagate.
            var grupo = await repo.GruposClientes.FirstOrDefaultAsync(x => x.Id == request.ClienteId);
            if (grupo == null)
            {
                return await Response<GrupoClienteDto>.FailAsync($"Nenhum Grupo de Cliente encontrado com ID: {request.ClienteId}");
            }
            var ret = mapper.Map<GrupoClienteDto>(grupo);

            return await Response<GrupoClienteDto>.SuccessAsync(ret);
        }
    }
}
