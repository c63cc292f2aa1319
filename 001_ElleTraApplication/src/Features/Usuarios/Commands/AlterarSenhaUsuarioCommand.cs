/*
 * Changes the signed-in user's password hash after checking the old one. The user is looked up by
 * the id from the current-user service. The supplied old hash must match the stored one ignoring
 * case; then the new hash is saved and the email-keyed cache entry is removed. Every failure,
 * including a thrown exception, comes back as a failed response with a message.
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

namespace ElleTra.Application.Features.Usuarios.Commands;

public class AlterarSenhaUsuarioCommand : IRequest<IResponse>
{
    public string HashSenhaAntiga { get; set; }
    public string HashSenhaNova { get; set; }
}

internal class AlterarSenhaUsuarioHandler : RepoMapperCacheHandler, IRequestHandler<AlterarSenhaUsuarioCommand, IResponse>
{
    private readonly ICurrentUserService currentUserService;

    public AlterarSenhaUsuarioHandler(ICacheService cacheService, IMapper mapper,
        IElleTraContext repo, ICurrentUserService currentUserService, ILogger<AlterarSenhaUsuarioHandler> logger) 
        : base(cacheService, mapper, repo, logger)
    {
        this.currentUserService = currentUserService;
    }

    public async Task<IResponse> Handle(AlterarSenhaUsuarioCommand request, CancellationToken cancellationToken)
    {
        try
        {
            // The command carries no user id, so only the caller's own record can be changed.
            var usuario = await repo.Usuarios.FirstOrDefaultAsync(x => x.Id.Equals(currentUserService.UserId));
            if (usuario == null)
            {
                return await Response.FailAsync("Usuário não encontrado");
            }
            // Both sides are lowercased, so "AB12" and "ab12" count as equal; a null on either
            // side throws and ends in the catch.
            if (request.HashSenhaAntiga.ToLower() != usuario.SenhaHash.ToLower())
            {
                return await Response.FailAsync("Senha antiga inválida");
            }
            usuario.SenhaHash = request.HashSenhaNova;
            _ = await repo.SaveChangesAsync(cancellationToken);
            // Removed only after the save succeeds, so a cached user read by email cannot keep the
            // old hash.
            await cacheService.Remove($"get-usuario_{usuario.Email}");
            return await Response.SuccessAsync("Senha alterada com sucesso");
        }
        catch (Exception ex)
        {
            return await Response.FailAsync(ex.Message);
        }
    }

}
