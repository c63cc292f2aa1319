/*
 * Deletes a customer logically. It loads the Cliente with its Instalacoes and refuses when an
 * active contract or an open invoice belongs to it. Otherwise it sets Excluido on the customer and
 * on each loaded installation, then saves once. Any exception on the way becomes a failure
 * response carrying the exception message.
 */
using AutoMapper;

using MediatR;

using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;

using ElleTra.Application.Interfaces.Context;
using ElleTra.Application.Interfaces.Services;
using ElleTra.Domain.Entities;
using ElleTra.Domain.Enums;
using ElleTra.Shared.Wrapper;

namespace ElleTra.Application.Features.Clientes.Commands.ExcluirCliente
{
    public class ExcluirClienteCommand : IRequest<IResponse>
    {
        public int Id { get; set; }
    }

    internal class ExcluirClienteHandler : RepoMapperCacheHandler, IRequestHandler<ExcluirClienteCommand, IResponse>
    {
        public ExcluirClienteHandler(
            ICacheService cacheService, 
            IMapper mapper, 
            IElleTraContext repo,
            ILogger<ExcluirClienteHandler> logger
      ) : base(cacheService, mapper, repo, logger) { }

        public async Task<IResponse> Handle(ExcluirClienteCommand request, CancellationToken cancellationToken)
        {
            try
            {
                // Instalacoes is included so the installations are tracked and their Excluido
                // flags are written by the same SaveChangesAsync call.
                var cliente = await repo.Clientes.Include(x => x.Instalacoes)
                    .FirstOrDefaultAsync(x => x.Id == request.Id);

                if (cliente == null)
                {
                    return await Response.FailAsync("Cliente não encontrado");
                }
                // valida se o cliente tem contratos ativos
                var temContrato = await repo.Contratos
                    .AnyAsync(x => x.ClienteId == request.Id && x.Status == EstadoContrato.Ativo);
                // The checks run in order, so a customer with both an active contract and an open
                // invoice gets only the contract message.
                if (temContrato)
                {
                    return await Response.FailAsync("Cliente possui contratos ativos");
                }
                // valida se o cliente tem titulos em aberto
                var temTitulo = await repo.Titulos
                    .AnyAsync(x => x.ClienteId == request.Id && x.Estado == EstadoTitulo.EmAberto);
                if (temTitulo)
                {
                    return await Response.FailAsync("Cliente possui faturas em aberto");
                }

                // No row is removed from the database; the customer and installation rows stay and
                // only their Excluido flag changes.
                cliente.Excluido = true;
                // soft delete nas instalações do cliente
                if(cliente.Instalacoes != null && cliente.Instalacoes.Count > 0)
                {
                    foreach (var item in cliente.Instalacoes)
                    {
                        item.Excluido = true;
                    }
                }
                await repo.SaveChangesAsync();
                return await Response.SuccessAsync();
            }
            catch (Exception ex)
            {

                // Because of this catch the caller gets Response.FailAsync with ex.Message instead
                // of an exception.
                return await Response.FailAsync(ex.Message);
            }
        }
    }    
}
