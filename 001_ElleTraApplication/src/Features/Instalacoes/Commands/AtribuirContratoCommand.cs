/*
 * Links a título to a contrato and stamps the título with a reference month. The instalação is
 * reached through the contract. When both period fields are given, the consumption and
 * compensation figures for that installation and period are copied from the distributed generation
 * data. The título is tracked, so one save persists all of its changes.
 */
using MediatR;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using ElleTra.Application.Interfaces.Context;
using ElleTra.Application.Interfaces.Services;
using AutoMapper;
using ElleTra.Shared.Wrapper;
using ElleTra.Domain.Entities;
using System.Text.Json;
using ElleTra.Application.Extentions;
using ElleTra.Domain.Enums;
using FluentValidation;
using FluentValidation.Results;
using ElleTra.Application.Models;

namespace ElleTra.Application.Features.Instalacoes.Commands
{
    public class AtribuirContratoCommand : IRequest<IResponse>
    {
        public int TituloId { get; set; }
        public int ContratoId { get; set; }
        public int? PeriodoMes { get; set; }
        public int? PeriodoAno { get; set; }
    }
    internal class AtribuirContratoHandler : RepoMapperCacheHandler, IRequestHandler<AtribuirContratoCommand, IResponse>
    {
        public AtribuirContratoHandler(ICacheService cacheService, IMapper mapper, IElleTraContext repo, ILogger<AtribuirContratoHandler> logger) : base(cacheService, mapper, repo, logger) { }
        public async Task<IResponse> Handle(AtribuirContratoCommand request, CancellationToken cancellationToken)
        {
            // The whole request is logged as JSON before any lookup.
            logger.LogInformation($"AtribuirContratoCommandrequest: {JsonSerializer.Serialize(request)}");

            var titulo = await repo.Titulos.FirstOrDefaultAsync(x => x.Id == request.TituloId);
            // Yields null both when the contract does not exist and when it has no instalação.
            // Either case gives the same "not found" message.
            var instalacao = await repo.Contratos.Include(x => x.Instalacao).Where(x => x.Id == request.ContratoId).Select(x => x.Instalacao).FirstOrDefaultAsync();

            if (titulo == null)
                return await Response.FailAsync("Titulo não encontrado");
            else if (instalacao == null)
                return await Response.FailAsync("Instalação não encontrada");
            else
            {
                // Both month and year must be present. Without them, or without a matching
                // generation record, Consumo and Compensado keep their current values.
                if (request.PeriodoMes != null && request.PeriodoAno != null)
                {
                    // Generation data is matched by the installation number, not by the
                    // installation Id.
                    var compensacao = await repo.DadosGeracaoDistribuida.FirstOrDefaultAsync(x => x.Instalacao == instalacao.NumeroInstalacao &&
                                                                                            x.PeriodoAno == request.PeriodoAno && x.PeriodoMes == request.PeriodoMes);
                    if (compensacao != null)
                    {
                        titulo.Consumo = compensacao.Consumo;
                        titulo.Compensado = compensacao.Compensacao;
                    }
                }

                // Built even without a period. For mes null and ano null the result is just "/".
                // For ano 2024 with mes null it is "/2024".
                titulo.MesReferencia = $"{request.PeriodoMes?.IntMonthToShortName()}/{request?.PeriodoAno}";
                titulo.ContratoId = request.ContratoId;
                await repo.SaveChangesAsync();
                return await Response.SuccessAsync();
            }
        }
    }
}
