/*
 * Cancels a contract by setting its status to Cancelado. The handler loads the contract with its
 * titles and refuses if any title is neither Cancelado nor Liquidado. It then refuses if the
 * contract is not Ativo, and only after both checks changes the status and saves. Each refusal and
 * any exception come back as a failed response rather than a throw.
 */
using AutoMapper;
using MediatR;
using Microsoft.EntityFrameworkCore;
using ElleTra.Application.Interfaces.Context;
using ElleTra.Application.Interfaces.Services;
using ElleTra.Domain.Entities;
using ElleTra.Domain.Enums;
using ElleTra.Shared.Wrapper;
using Microsoft.Extensions.Logging;

namespace ElleTra.Application.Features.Contratos.Commands
{
    public class CancelarContratoCommand : IRequest<IResponse>
    {
        public int Id { get; set; }

        public CancelarContratoCommand(int id)
        {
            this.Id = id;
        }
    }
    internal class CancelarContratoHandler : RepoMapperCacheHandler, IRequestHandler<CancelarContratoCommand, IResponse>
    {
        public CancelarContratoHandler(ICacheService cacheService, IMapper mapper, IElleTraContext repo, ILogger<RepoMapperCacheHandler> logger) : base(cacheService, mapper, repo, logger)
        {
        }

        public async Task<IResponse> Handle(CancelarContratoCommand request, CancellationToken cancellationToken)
        {
            try
            {
                // Titulos are included because the open-title check below reads them from this
                // loaded entity.
                var entity = await repo.Contratos
                                        .Include(x => x.Titulos)
                                        .FirstOrDefaultAsync(x => x.Id == request.Id);

                if (entity == null)
                {
                    return await Response.FailAsync("Contrato não encontrado.");
                }

                // Verifica se o contrato possui Titulos não cancelado ou Liquidado
                var temTitulosNaoCancelados = entity.Titulos.Any(t => t.Estado != EstadoTitulo.Cancelado && t.Estado != EstadoTitulo.Liquidado);
                if (temTitulosNaoCancelados)
                {
                    return await Response.FailAsync("Não é possível cancelar o contrato ");
                }
                // Verifica se o contrato está ativo
                if (entity.Status != EstadoContrato.Ativo)
                {
                    return await Response.FailAsync("Não é possível cancelar um contrato que não está ativo.");
                }

                // Only the contract status changes; its titles are left as they are.
                entity.Status = EstadoContrato.Cancelado;
                await repo.SaveChangesAsync(cancellationToken);
                return await Response.SuccessAsync();
            }
            catch (Exception ex)
            {
                return await Response.FailAsync(ex.Message);
            }
        }
    }
}
