/*
 * Returns a user's photo as a file model, read through the cache service under a key built from
 * the user id. On a miss, the factory queries the user without tracking, projects the photo's name
 * and bytes, and the result is cached with a 30-day absolute expiry.
 */
using AutoMapper;

using MediatR;

using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;

using ElleTra.Application.Interfaces.Context;
using ElleTra.Application.Interfaces.Services;
using ElleTra.Application.Models;
using ElleTra.Application.Models.DTOs;
using ElleTra.Domain.Entities;
using ElleTra.Shared.Wrapper;

namespace ElleTra.Application.Features.Usuarios.Queries;

public class FotoUsuarioQuery(int id) : IRequest<IResponse<FileModel>>
{
    public int Id { get; set; } = id;
}

internal class FotoUsuarioHandler(ICacheService cacheService, IMapper mapper,
    IElleTraContext repo, ILogger<FotoUsuarioHandler> logger)
    : RepoMapperCacheHandler(cacheService, mapper, repo, logger),
    IRequestHandler<FotoUsuarioQuery, IResponse<FileModel>>
{
    public async Task<IResponse<FileModel>> Handle(FotoUsuarioQuery request, CancellationToken cancellationToken)
    {
        var fotoUsuario = await cacheService.GetOrSetDataAsync(key: $"get-foto-usuario_{request.Id}",
            dataReceiveFactory: async () => await repo.Usuarios.AsNoTracking()
                .Where(x => x.Id == request.Id && x.FotoUsuario != null)
                .Select(x => new FileModel(x.FotoUsuario.Nome, x.FotoUsuario.Bytes))
                .FirstOrDefaultAsync(cancellationToken),
            absoluteExpiration: DateTimeOffset.Now.AddDays(30));

        // The filter makes this null both for an unknown id and for a user without a photo, so one
        // message covers both.
        if (fotoUsuario == null)
        {
            return await Response<FileModel>.FailAsync("Usuário não possui foto.");
        }

        return await Response<FileModel>.SuccessAsync(fotoUsuario);
    }
}
