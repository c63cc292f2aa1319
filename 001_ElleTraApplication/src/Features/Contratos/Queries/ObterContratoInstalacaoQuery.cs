/*
 * Finds a contract by its installation number and returns it together with its client in a
 * ContratoClienteDto. The query loads the contract with Instalacao and Cliente, matches on
 * Instalacao.NumeroInstalacao and takes the first hit. It applies neither a status filter nor an
 * ordering, so when several contracts share one installation, the one returned depends on database
 * order.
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

namespace ElleTra.Application.Features.Contratos.Queries;

public class ObterContratoInstalacaoQuery : IRequest<IResponse<ContratoClienteDto>>
{
    public string NumeroInstalacao { get; set; }
}

internal class ObterContratoInstalacaoHandler : RepoMapperCacheHandler, IRequestHandler<ObterContratoInstalacaoQuery, IResponse<ContratoClienteDto>>
{
    public ObterContratoInstalacaoHandler(ICacheService cacheService, IMapper mapper, IElleTraContext repo, ILogger<RepoMapperCacheHandler> logger) 
        : base(cacheService, mapper, repo, logger)
    {
    }

    public async Task<IResponse<ContratoClienteDto>> Handle(ObterContratoInstalacaoQuery request, CancellationToken cancellationToken)
    {
        try
        {
            var contrato = await repo.Contratos
                .Include(c => c.Instalacao)
                .Include(c => c.Cliente)
                .FirstOrDefaultAsync(c => c.Instalacao.NumeroInstalacao == request.NumeroInstalacao);

            // No match gives a failed response instead of a DTO with empty parts.
            if (contrato == null)
                return await Response<ContratoClienteDto>.FailAsync("Contrato não encontrado");

            return await Response<ContratoClienteDto>.SuccessAsync(new ContratoClienteDto
            {
                Contrato = this.mapper.Map<ContratoDto>(contrato),
                Cliente = this.mapper.Map<ClienteDto>(contrato.Cliente)
            });

        }
        catch (Exception ex)
        {
            // The exception is logged with its stack before its message is returned as a failed
            // response.
            logger.LogError(ex, "Erro ao obter contrato e instalação");
            return await Response<ContratoClienteDto>.FailAsync(ex.Message);
        }
    }
}
