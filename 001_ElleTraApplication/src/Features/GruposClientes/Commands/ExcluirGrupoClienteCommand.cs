/*
 * Excludes a GrupoCliente by id through its Excluido flag and then drops the cached group list so
 * later reads see the change.
 */
using AutoMapper;
using MediatR;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using ElleTra.Application.Interfaces.Context;
using ElleTra.Application.Interfaces.Services;
using ElleTra.Shared.Wrapper;

namespace ElleTra.Application.Features.GruposClientes.Commands
{
    public class ExcluirGrupoClienteCommand : IRequest<IResponse>
    {
        public int Id { get; set; }

        public ExcluirGrupoClienteCommand(int id)
        {
            Id = id;
        }
    }
    internal class ExcluirGrupoClienteHandler : RepoMapperCacheHandler, IRequestHandler<ExcluirGrupoClienteCommand, IResponse>
    {
        public ExcluirGrupoClienteHandler(ICacheService cacheService, IMapper mapper, IElleTraContext repo, ILogger<ExcluirGrupoClienteHandler> logger) : base(cacheService, mapper, repo, logger)
        {
        }

        public async Task<IResponse> Handle(ExcluirGrupoClienteCommand request, CancellationToken cancellationToken)
        {
            // This lookup sits outside the try, so an error here reaches the caller as an
            // exception, not as a failed response.
            var entity = await repo.GruposClientes.FirstOrDefaultAsync(x => x.Id == request.Id, cancellationToken);
            if (entity is null)
                return await Response.FailAsync($"Grupo de Cliente com ID: {request.Id} não encontrado.");

            // The flag is set on the tracked entity; nothing is written until the save below.
            entity.Excluido = true;
            try
            {
                await repo.SaveChangesAsync(cancellationToken);
                // Runs only after a successful save, clearing "get-grupos-clientes" so the next
                // read rebuilds it.
                await cacheService.Remove("get-grupos-clientes");
                return await Response.SuccessAsync();
            }
            catch (Exception ex)
            {
                // A failed save or cache removal comes back as its message.
                return await Response.FailAsync(ex.Message);
            }
        }
    }
}
