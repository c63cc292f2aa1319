/*
 * Deletes a GrupoUsuario row by id outright, but refuses while any Usuario still points at the
 * group; every outcome, exceptions included, comes back as an IResponse.
 */
using AutoMapper;
using MediatR;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using ElleTra.Application.Interfaces.Context;
using ElleTra.Application.Interfaces.Services;
using ElleTra.Shared.Wrapper;

namespace ElleTra.Application.Features.GruposUsuarios.Commands
{
    public class ExcluirGrupoUsuarioCommand : IRequest<IResponse>
    {
        public int Id { get; set; }

        public ExcluirGrupoUsuarioCommand(int id)
        {
            Id = id;
        }
    }

    internal class ExcluirGrupoUsuarioHandler(
        ICacheService cacheService,
        IMapper mapper,
        IElleTraContext repo,
        ILogger<ExcluirGrupoUsuarioHandler> logger)
        : RepoMapperCacheHandler(cacheService, mapper, repo, logger), IRequestHandler<ExcluirGrupoUsuarioCommand, IResponse>
    {
        public async Task<IResponse> Handle(ExcluirGrupoUsuarioCommand request, CancellationToken cancellationToken)
        {
            try
            {
                // An unknown id fails before the user check runs.
                var entity = await repo.GruposUsuarios.FirstOrDefaultAsync(x => x.Id == request.Id, cancellationToken);
                if (entity is null)
                    return await Response.FailAsync($"Grupo de Usuário não encontrado");

                // GrupoUsuario não tem Excluido: a exclusão é física, e só sem usuários no grupo
                if (await repo.Usuarios.AnyAsync(x => x.GrupoUsuarioId == request.Id, cancellationToken))
                    return await Response.FailAsync("Não é possível excluir o grupo, pois há usuários vinculados a ele.");

                // Reached only with no linked users, e.g. a group with two users fails at the
                // check above and stays; Remove marks the entity Deleted and SaveChangesAsync
                // sends the delete.
                repo.GruposUsuarios.Remove(entity);
                await repo.SaveChangesAsync(cancellationToken);
                return await Response.SuccessAsync();
            }
            catch (Exception ex)
            {

                // Errors from the check or the delete return only their message.
                return await Response.FailAsync(ex.Message);
            }
        }
    }
}
