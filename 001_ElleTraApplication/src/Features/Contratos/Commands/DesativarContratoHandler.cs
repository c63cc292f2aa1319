/*
 * Deactivates a contract by setting its status to inactive. The handler finds the contract by
 * primary key and returns a failed response if it does not exist; otherwise it saves the new
 * status. Any exception during the lookup or the save is logged and turned into a generic failed
 * response instead of being passed on.
 */
using AutoMapper;
using MediatR;
using Microsoft.Extensions.Logging;
using ElleTra.Application.Interfaces.Context;
using ElleTra.Application.Interfaces.Services;
using ElleTra.Domain.Enums;
using ElleTra.Shared.Wrapper;

namespace ElleTra.Application.Features.Contratos.Commands
{
    internal class DesativarContratoHandler : RepoMapperCacheHandler, IRequestHandler<DesativarContratoCommand, IResponse>
    {
        public DesativarContratoHandler(ICacheService cacheService, IMapper mapper, IElleTraContext repo, ILogger<DesativarContratoHandler> logger) : base(cacheService, mapper, repo, logger)
        {
        }

        public async Task<IResponse> Handle(DesativarContratoCommand request, CancellationToken cancellationToken)
        {
            try
            {
                var contrato = await repo.Contratos.FindAsync([request.ContratoId]);
                if (contrato is null)
                {
                    return Response.Fail("Contrato não encontrado");
                }

                // Deactivating a contract that is already inactive is not rejected; it just saves
                // the same status again.
                contrato.Status = EstadoContrato.Inativo;
                await repo.SaveChangesAsync();

                return Response.Success();
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Erro ao desativar contrato");
                return Response.Fail("Erro ao desativar contrato");
            }
        }
    }
}
