/*
 * Creates or updates a client group from a DTO and, after a successful save, clears the cached
 * group list. Handle takes the insert path when the DTO's Id is below 1. Otherwise it loads the
 * stored group and copies the DTO onto it. The cache key it removes is the one
 * GetGruposClientesHandler fills, so the next list read goes to the database.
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

namespace ElleTra.Application.Features.GruposClientes.Commands
{
    public class AddEditGrupoClienteCommand : IRequest<IResponse>
    {
        public GrupoClienteDto Model { get; set; }
    }
    internal class AddEditGrupoClienteHandler : RepoMapperCacheHandler, IRequestHandler<AddEditGrupoClienteCommand, IResponse>
    {
        public AddEditGrupoClienteHandler(ICacheService cacheService, IMapper mapper, IElleTraContext repo, ILogger<AddEditGrupoClienteHandler> logger) : base(cacheService, mapper, repo, logger)
        {
        }

        public async Task<IResponse> Handle(AddEditGrupoClienteCommand request, CancellationToken cancellationToken)
        {
            GrupoCliente entity = null;
            // Any Id of 0 or less means a new record: Id 0 inserts, while Id 7 loads group 7 and
            // updates it.
            if (request.Model.Id < 1)
            {
                entity = mapper.Map<GrupoCliente>(request.Model);
                await repo.GruposClientes.AddAsync(entity);
            }
            else
            {
                // The entity is loaded with tracking, so mapping onto it in place is enough for
                // SaveChanges to write the new values.
                entity = await repo.GruposClientes.FirstOrDefaultAsync(x => x.Id == request.Model.Id, cancellationToken);
                if (entity is null)
                    return await Response.FailAsync($"Grupo de Cliente com ID: {request.Model.Id} não encontrado.");

                mapper.Map(request.Model, entity);
            }
            // Only the save and cache removal are inside the try; errors from the lookup, mapping
            // or AddAsync propagate to the caller.
            try
            {
                await repo.SaveChangesAsync(cancellationToken);
                // Runs only after the save succeeds, so a failed save leaves the cached list as it
                // was.
                await cacheService.Remove("get-grupos-clientes");
                return await Response.SuccessAsync();
            }
            catch (Exception ex)
            {
                return await Response.FailAsync(ex.Message);
            }
        }
    }
}
