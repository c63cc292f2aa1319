/*
 * Excludes a Conta by id by setting Excluido and saving; the handler returns a failed IResponse
 * for an unknown id or any exception, and success otherwise.
 */
using AutoMapper;
using MediatR;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using ElleTra.Application.Interfaces.Context;
using ElleTra.Application.Interfaces.Services;
using ElleTra.Shared.Wrapper;

namespace ElleTra.Application.Features.Contas.Commands
{
    /// <summary>
    /// Command holding the id of the Conta to exclude.
    /// </summary>
    public class ExcluirContaCommand : IRequest<IResponse>
    {
        public int Id { get; set; }

        public ExcluirContaCommand(int id)
        {
            Id = id;
        }
    }

    internal class ExcluirContaHandler(ICacheService cacheService, IMapper mapper, IElleTraContext repo, ILogger<ExcluirContaHandler> logger) : RepoMapperCacheHandler(cacheService, mapper, repo, logger), IRequestHandler<ExcluirContaCommand, IResponse>
    {
        public async Task<IResponse> Handle(ExcluirContaCommand request, CancellationToken cancellationToken)
        {
            try
            {
                // Tracked lookup, needed for the flag change below to be saved.
                var item = await repo.Contas.FirstOrDefaultAsync(x => x.Id == request.Id, cancellationToken);

                if (item is null)
                {
                    // Fails without any write when no Conta has this id.
                    return await Response.FailAsync("Conta não encontrada");
                }

                // soft delete: recebimentos e movimentações continuam ligados à conta
                item.Excluido = true;

                // Persists the Excluido change, the only write this handler makes.
                await repo.SaveChangesAsync(cancellationToken);

                return await Response.SuccessAsync();
            }
            catch (Exception ex)
            {
                // The exception's message is returned as the failure.
                return await Response.FailAsync(ex.Message);
            }
        }
    }
}
