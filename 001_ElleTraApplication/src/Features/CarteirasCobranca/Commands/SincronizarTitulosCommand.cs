/*
 * Brings the open titulos of one carteira de cobrança in line with the bank. The carteira is
 * fetched through CarteiraCobrancaPorIdQuery via the mediator, and its TipoCobranca selects the
 * bank API. Each open titulo that has a NossoNumero is queried at the bank, and the reply is
 * mapped to a TituloDto. A liquidated, written-off or open event is then published according to
 * the resulting Estado. Errors for a single titulo are collected and the loop continues; if any
 * were collected, the whole call fails with all of the messages.
 */
using AutoMapper;
using FluentValidation;
using MediatR;
using Microsoft.EntityFrameworkCore;
using ElleTra.Application.Features.CarteirasCobranca.Queries;
using ElleTra.Application.Features.Faturas.Events;
using ElleTra.Application.Interfaces.Context;
using ElleTra.Application.Interfaces.Factories;
using ElleTra.Application.Interfaces.Services;
using ElleTra.Application.Models.DTOs;
using ElleTra.Application.Models.DTOs.Sicoob;
using ElleTra.Domain.Enums;
using ElleTra.Shared.Wrapper;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace ElleTra.Application.Features.CarteirasCobranca.Commands
{
    public class SincronizarTitulosCommand : IRequest<IResponse<int>>
    {
        public int CarteiraId { get; set; }
    }

    internal class SincronizarTitulosHandler : RepoMapperCacheHandler , IRequestHandler<SincronizarTitulosCommand, IResponse<int>>
    {
        private readonly IBancoApiFactory bancoApiFactory;
        private readonly ISender sender;
        private readonly IPublisher publisher;

        public SincronizarTitulosHandler(ICacheService cacheService, IMapper mapper, IElleTraContext repo, IBancoApiFactory bancoApiFactory, ISender sender, IPublisher publisher, ILogger<SincronizarTitulosHandler> logger) : base(cacheService, mapper, repo, logger)
        {
            this.bancoApiFactory = bancoApiFactory;
            this.sender = sender;
            this.publisher = publisher;
        }

        public async Task<IResponse<int>> Handle(SincronizarTitulosCommand request, CancellationToken cancellationToken)
        {
            try
            {
                // The carteira is read through the existing query handler rather than the context,
                // so its failure messages are passed on unchanged.
                var query = await sender.Send(new CarteiraCobrancaPorIdQuery(request.CarteiraId));

                if (!query.Succeeded)
                {
                    return await Response<int>.FailAsync(query.Messages);
                }

                var carteira = query.Data;

                if (carteira is null)
                {
                    return await Response<int>.FailAsync("Carteira de cobrança não encontrada. ID: " + request.CarteiraId);
                }

                // The TipoCobranca of the carteira decides which bank API implementation answers
                // the queries below.
                var api = bancoApiFactory.GetBancoApiService(carteira.TipoCobranca);



                // Only open titulos with a NossoNumero are queried, since the bank lookup needs
                // that number and settled titulos are not revisited.
                var titulos = await repo.Titulos.Where(x => x.CarteiraCobrancaId == request.CarteiraId && x.NossoNumero != null && x.Estado == EstadoTitulo.EmAberto).ToListAsync();
                // Collects per-titulo errors; for example, with 10 titulos of which 2 fail, 8
                // events are published and the result is a failure carrying 2 messages.
                List<string> response = new();

                foreach (var titulo in titulos)
                {
                    try
                    {
                        var ret = await api.ConsultarBoleto(titulo.NossoNumero.Value, carteira.Id);
                        if (!ret.Succeeded)
                        {
                            // The continue skips only this titulo, so one bank error does not stop
                            // the rest of the batch.
                            response.AddRange(ret.Messages);
                            continue;
                        }

                        // The bank's JSON comes in the first message, read as ConsultarBoletoSicoobQuery
                        // reads it; the situation becomes an EstadoTitulo through the mapping.
                        var boleto = JsonSerializer.Deserialize<BoletoSicoobDto>(JsonSerializer.Deserialize<JsonObject>(ret.Messages[0])["resultado"], new JsonSerializerOptions { PropertyNamingPolicy = JsonNamingPolicy.CamelCase });
                        var dto = mapper.Map<TituloDto>(boleto);

                        // An Estado outside these three cases publishes nothing, and titulos still
                        // open publish TituloEmAbertoEvent on every run.
                        switch (dto.Estado)
                        {
                            case EstadoTitulo.Liquidado:
                                // ValorPago takes the boleto's Valor, and DataCredito takes the
                                // date of the last history entry, or null when there is no
                                // history.
                                dto.ValorPago = boleto.Valor;
                                dto.DataCredito = boleto.ListaHistorico?.LastOrDefault()?.dataHistorico;
                                await publisher.Publish(new TituloLiquidadoEvent { Titulo = dto }, cancellationToken);
                                break;
                            case EstadoTitulo.Baixado:
                                await publisher.Publish(new TituloBaixadoEvent { Titulo = dto }, cancellationToken);
                                break;
                            case EstadoTitulo.EmAberto:
                                await publisher.Publish(new TituloEmAbertoEvent { Titulo = dto }, cancellationToken);
                                break;
                        }
                    }
                    catch (Exception ex)
                    {
                        // Exceptions for one titulo, such as a reply without "resultado", are
                        // tagged with its NossoNumero and the loop moves on to the next.
                        response.Add($"Título {titulo.NossoNumero}: {ex.Message}");
                    }
                }

                if (response.Any())
                {
                    return await Response<int>.FailAsync(response);
                }

                return await Response<int>.SuccessAsync();
            }
            catch (Exception ex)
            {
                // Failures outside the loop, such as in the titulo query, return both the message
                // and the stack trace as response messages.
                return await Response<int>.FailAsync(new List<string> { ex.Message, ex.StackTrace });
            }
            
        }
    }
}
