/*
 * Handles the MediatR command that deletes a Banco by id through its Excluido flag, answering with
 * an IResponse rather than letting an error escape.
 */
using AutoMapper;
using MediatR;
using Microsoft.EntityFrameworkCore;
using ElleTra.Application.Interfaces.Context;
using ElleTra.Application.Interfaces.Services;
using ElleTra.Shared.Wrapper;

namespace ElleTra.Application.Features.Bancos.Commands
{
    /// <summary>
    /// Carries only the id of the bank to exclude.
    /// </summary>
    public class ExcluirBancoCommand : IRequest<IResponse>
    {
        public int Id { get; set; }

        public ExcluirBancoCommand(int id)
        {
            Id = id;
        }
    }

    internal class ExcluirBancoHandler : RepoMapperCacheHandler, IRequestHandler<ExcluirBancoCommand, IResponse>
    {
        public ExcluirBancoHandler(ICacheService cacheService, IMapper mapper, IElleTraContext repo, ILogger<ExcluirBancoHandler> logger) : base(cacheService, mapper, repo, logger)
        {

        }

        public async Task<IResponse> Handle(ExcluirBancoCommand request, CancellationToken cancellationToken)
        {
            try
            {
                // Loaded with tracking, so the flag set below is what SaveChangesAsync writes.
                var banco = await repo.Bancos.FirstOrDefaultAsync(x => x.Id == request.Id, cancellationToken);

                if (banco is null)
                {
                    // An unknown id fails before any write.
                    return await Response.FailAsync("Banco não encontrado.");
                }

                // soft delete: carteiras e contas continuam apontando para o banco
                banco.Excluido = true;

                await repo.SaveChangesAsync(cancellationToken);

                return await Response.SuccessAsync();
            }
            catch (Exception ex)
            {
                // Any exception from the lookup or the save becomes a failure carrying just its
                // message.
                return await Response.FailAsync(ex.Message);
            }
        }
    }
}
