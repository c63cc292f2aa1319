/*
 * Creates or updates a user from a DTO through MediatR and returns the user's id in a response
 * wrapper. An Id below 1 means insert; otherwise the stored user is loaded, overwritten by mapping
 * and saved. After the save, the cache entry keyed by the user's email is dropped. Any exception
 * becomes a failed response carrying its message.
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

public class AddEditUsuarioCommand : IRequest<IResponse<int>>
{
    public UsuarioDto? Model { get; set; }
}

internal class AddEditUsuarioHandler(ICacheService cacheService, IMapper mapper,
    IElleTraContext repo, ILogger<AddEditUsuarioHandler> logger)
    : RepoMapperCacheHandler(cacheService, mapper, repo, logger),
    IRequestHandler<AddEditUsuarioCommand, IResponse<int>>
{
    public async Task<IResponse<int>> Handle(AddEditUsuarioCommand request, CancellationToken cancellationToken)
    {
        try
        {
            Usuario dataUser;
            // Model is taken as non-null; an Id of 0 or less, e.g. 0, selects the insert branch.
            if (request.Model!.Id < 1)
            {
                dataUser = mapper.Map<Usuario>(request.Model);
                // The DTO-to-entity map ignores SenhaHash, so a new user's hash has to be set
                // here.
                dataUser.SenhaHash = request.Model.NovaSenhaHash!;
                await repo.Usuarios.AddAsync(dataUser);
            }
            else
            {
                dataUser = await repo.Usuarios.FirstOrDefaultAsync(x => x.Id.Equals(request.Model.Id));
                if (dataUser == null)
                {
                    return await Response<int>.FailAsync($"Usuário com ID: {request.Model.Id} não encontrado");
                }
                // Maps onto the tracked entity so the save writes the changes; navigation members
                // and SenhaHash are skipped by the profile.
                _ = mapper.Map(request.Model, dataUser);
                // A null NovaSenhaHash keeps the stored hash.
                if (request.Model.NovaSenhaHash != null)
                {
                    dataUser.SenhaHash = request.Model.NovaSenhaHash;
                }
            }
            _ = await repo.SaveChangesAsync(cancellationToken);
            // Runs only after a successful save, so a later read keyed by email is rebuilt from
            // the saved row.
            await cacheService.Remove($"get-usuario_{dataUser.Email}");
            return await Response<int>.SuccessAsync(dataUser.Id);

        }
        catch (Exception ex)
        {
            return await Response<int>.FailAsync(ex.Message);
        }
    }
}
