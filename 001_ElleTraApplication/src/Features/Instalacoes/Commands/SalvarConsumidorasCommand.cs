/*
 * Replaces the list of consumer installations linked to one installation with the list sent in the
 * request. The installation is loaded together with its current consumers, the mapped DTO list is
 * swapped in, and the change is saved.
 */
using AutoMapper;
using MediatR;
using MediatR.Pipeline;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using ElleTra.Application.Interfaces.Context;
using ElleTra.Application.Interfaces.Services;
using ElleTra.Application.Models.DTOs;
using ElleTra.Domain.Entities;
using ElleTra.Shared.Wrapper;

namespace ElleTra.Application.Features.Instalacoes.Commands
{
    public class SalvarConsumidorasCommand : IRequest<IResponse>
    {
        public int InstalacaoId { get; set; }
        public List<ConsumidoraGeradoraDto> Consumidoras { get; set; }
    }
    internal class SalvarConsumidorasHandler(
        ICacheService cacheService,
        IMapper mapper,
        IElleTraContext repo,
        ILogger<SalvarConsumidorasHandler> logger)
        : RepoMapperCacheHandler(cacheService, mapper, repo, logger), IRequestHandler<SalvarConsumidorasCommand, IResponse>
    {
        public async Task<IResponse> Handle(SalvarConsumidorasCommand request, CancellationToken cancellationToken)
        {
            try
            {
                // Include loads the current consumers so the change tracker sees the old items
                // that the new list replaces; what happens to those rows depends on the
                // relationship's delete setup.
                var instalacao = await repo.Instalacoes
                    .Include(x => x.Consumidoras)
                    .FirstOrDefaultAsync(x => x.Id.Equals(request.InstalacaoId));

                if (instalacao is null)
                {
                    return await Response.FailAsync("Instalação não encontrada");
                }
                // The list is replaced, not merged: sending two items leaves exactly those two,
                // and an empty list leaves none.
                instalacao.Consumidoras = mapper.Map<List<ConsumidoraGeradora>>(request.Consumidoras);
                
                // No cancellation token is passed, so cancelling the request does not stop the
                // save.
                await repo.SaveChangesAsync();
                return await Response.SuccessAsync();
            }
            catch (Exception ex)
            {
                return await Response.FailAsync(ex.Message);
            }
        }
    }
}
