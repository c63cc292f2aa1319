/*
 * Creates or updates a user group from a DTO and returns the group's Id. Handle inserts when the
 * DTO's Id is below 1; otherwise it loads the stored group, copies the DTO onto it and saves.
 */
using AutoMapper;
using MediatR;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using ElleTra.Application.Interfaces.Context;
using ElleTra.Application.Interfaces.Services;
using ElleTra.Application.Models.DTOs;
using ElleTra.Shared.Wrapper;

namespace ElleTra.Application.Features.GruposUsuarios.Commands
{
    public class AddEditGrupoUsuarioCommand : IRequest<IResponse<int>>
    {
        public GrupoUsuarioDto Model { get; set; }
    }

    internal class AddEditGrupoUsuarioHandler(
        ICacheService cacheService,
        IMapper mapper,
        IElleTraContext repo,
        ILogger<AddEditGrupoUsuarioHandler> logger)
        : RepoMapperCacheHandler(cacheService, mapper, repo, logger), IRequestHandler<AddEditGrupoUsuarioCommand, IResponse<int>>

    {
        public async Task<IResponse<int>> Handle(AddEditGrupoUsuarioCommand request, CancellationToken cancellationToken)
        {
            try
            {
                Domain.Entities.GrupoUsuario entity;

                // Id 0 inserts a new group, while Id 4 updates group 4 or fails if it does not
                // exist.
                if (request.Model.Id < 1)
                {
                    entity = mapper.Map<Domain.Entities.GrupoUsuario>(request.Model);
                    await repo.GruposUsuarios.AddAsync(entity);
                }
                else
                {
                    // The row is loaded with tracking, so mapping onto it is what SaveChanges
                    // persists.
                    entity = await repo.GruposUsuarios.FirstOrDefaultAsync(x => x.Id == request.Model.Id);
                    if (entity is null)
                        return await Response<int>.FailAsync($"Grupo de Usuário não encontrado");
                    mapper.Map(request.Model, entity);
                }
                await repo.SaveChangesAsync(cancellationToken);
                // Entity.Id is read after the save, so an insert returns the key assigned during
                // that save instead of the DTO's value.
                return await Response<int>.SuccessAsync(entity.Id);
            }
            catch (Exception ex)
            {

                return await Response<int>.FailAsync(ex.Message);
            }
        }
    }
}
