/*
 * Excludes a TipoInstalacao by id by setting its Excluido flag, answering with a failed IResponse
 * for an unknown id or any error and with success after the save.
 */
using AutoMapper;
using MediatR;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using ElleTra.Application.Interfaces.Context;
using ElleTra.Application.Interfaces.Services;
using ElleTra.Shared.Wrapper;

namespace ElleTra.Application.Features.TiposInstalacao.Commands
{
    /// <summary>
    /// Command with the TipoInstalacao id to exclude.
    /// </summary>
    public class ExcluirTipoInstalacaoCommand : IRequest<IResponse>
    {
        public int Id { get; set; }

        public ExcluirTipoInstalacaoCommand(int id)
        {
            Id = id;
        }
    }

    internal class ExcluirTipoInstalacaoHandler : RepoMapperCacheHandler, IRequestHandler<ExcluirTipoInstalacaoCommand, IResponse>
    {
        public ExcluirTipoInstalacaoHandler(
            ICacheService cacheService,
            IMapper mapper,
            IElleTraContext repo,
            ILogger<ExcluirTipoInstalacaoHandler> logger) : base(cacheService, mapper, repo, logger)
        {
        }

        public async Task<IResponse> Handle(ExcluirTipoInstalacaoCommand request, CancellationToken cancellationToken)
        {
            try
            {
                // A tracked lookup through the TipoInstalacoes set, so the flag change is saved.
                var tipo = await repo.TipoInstalacoes
                    .FirstOrDefaultAsync(x => x.Id == request.Id, cancellationToken);

                if (tipo == null)
                {
                    // No row has the id, so nothing is written.
                    return await Response
                        .FailAsync("Tipo de instalação não encontrado.");
                }

                // The row stays in the table with Excluido set.
                tipo.Excluido = true;

                await repo.SaveChangesAsync(cancellationToken);
                return await Response.SuccessAsync();
            }
            catch (Exception e)
            {
                // The exception's message is all the caller receives.
                return await Response.FailAsync(e.Message);
            }
        }
    }
}
