/*
 * Imports titles for a contract. It loads the contract, then handles each incoming title DTO whose
 * NossoNumero is not already stored: it maps the DTO to a Titulo, ties it to that contract, the
 * contract's client and its collection wallet, and marks it as imported. All new titles are saved
 * in one SaveChangesAsync call. Exceptions are logged and returned as a failed response.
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

namespace ElleTra.Application.Features.Faturas.Commands;

public class ImportarFaturasContratoCommand : IRequest<IResponse>
{
    public List<TituloDto> Faturas { get; set; }
    public int ContratoId { get; set; }
}

internal class ImportarFaturasContratoHandler : RepoMapperCacheHandler, IRequestHandler<ImportarFaturasContratoCommand, IResponse>
{
    public ImportarFaturasContratoHandler(ICacheService cacheService, IMapper mapper, IElleTraContext repo, ILogger<RepoMapperCacheHandler> logger) : base(cacheService, mapper, repo, logger)
    {
    }

    public async Task<IResponse> Handle(ImportarFaturasContratoCommand request, CancellationToken cancellationToken)
    {
        try
        {
            var contrato = await repo.Contratos
                .Include(x => x.Instalacao)
                .FirstOrDefaultAsync(x => x.Id == request.ContratoId);

            if (contrato == null)
                return Response.Fail($"Contrato não encontrado.");

            //verificar todos os requests que ja existem no banco
            foreach (var item in request.Faturas)
            {
                // Each item costs one database query. The check sees only saved rows, so two items
                // in the same request with the same NossoNumero are both added; items that already
                // exist are skipped without any message.
                if (!await repo.Titulos.AnyAsync(x => x.NossoNumero == item.NossoNumero))
                {
                    var titulo = mapper.Map<Titulo>(item);
                    titulo.ContratoId = request.ContratoId;
                    titulo.ClienteId = contrato.ClienteId;
                    titulo.CarteiraCobrancaId = contrato.CarteiraCobrancaId;
                    titulo.Importado = true;

                    repo.Titulos.Add(titulo);
                }
            }

            // Nothing is written until this single save, so an exception inside the loop adds no
            // titles.
            await repo.SaveChangesAsync();

            return Response.Success();
        }
        catch (Exception ex)
        {
            logger.LogError(ex, ex.Message);
            return Response.Fail(ex.Message);
        }
    }
}
