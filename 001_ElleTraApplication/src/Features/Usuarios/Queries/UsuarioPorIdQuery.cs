/*
 * Loads one user by id with its group, two cash-box references and photo, then maps it to a DTO.
 * The read is untracked and does not use the cache. An unknown id or any exception yields a failed
 * response.
 */
using AutoMapper;

using MediatR;

using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;

using ElleTra.Application.Interfaces.Context;
using ElleTra.Application.Interfaces.Services;
using ElleTra.Application.Models.DTOs;
using ElleTra.Domain.Entities;
using ElleTra.Shared.Wrapper;

namespace ElleTra.Application.Features.Usuarios.Queries;

public record UsuarioPorIdQuery(int Id) : IRequest<IResponse<UsuarioDto>>;

internal class UsuarioPorIdHandler(ICacheService cacheService, IMapper mapper,
    IElleTraContext repo, ILogger<UsuarioPorIdHandler> logger)
    : RepoMapperCacheHandler(cacheService, mapper, repo, logger),
    IRequestHandler<UsuarioPorIdQuery, IResponse<UsuarioDto>>
{
    public async Task<IResponse<UsuarioDto>> Handle(UsuarioPorIdQuery request, CancellationToken cancellationToken)
    {
        try
        {
            // The profile reads the cash-box descriptions and the group name from these
            // navigations, so without these Includes those DTO fields would not be filled.
            var usuario = await repo.Usuarios
                .AsNoTracking()
                .Include(x => x.GrupoUsuario)
                .Include(x => x.CaixaDestinoFechamento)
                .Include(x => x.CaixaRecebimento)
                .Include(x => x.FotoUsuario)
                .FirstOrDefaultAsync(x => x.Id.Equals(request.Id));

            if (usuario == null)
            {
                return await Response<UsuarioDto>.FailAsync($"Usuário com ID: {request.Id} não encontrado");
            }

            return await Response<UsuarioDto>.SuccessAsync(mapper.Map<UsuarioDto>(usuario));
        }
        catch (Exception ex)
        {
            return await Response<UsuarioDto>.FailAsync(ex.Message);
        }
    }
}
