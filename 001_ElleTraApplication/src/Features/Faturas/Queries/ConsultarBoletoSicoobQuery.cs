/*
 * Looks up a single boleto at the bank service chosen by the default collection wallet and returns
 * it as a BoletoSicoobDto. The wallet comes from CarteiraCobrancaPadraoQuery through the mediator.
 * Its TipoCobranca selects the service, and its Id is passed along with the NossoNumero. The DTO
 * is built from the raw JSON text the service returns in its first message, while Data only
 * decides whether the lookup counts as found.
 */
using AutoMapper;
using FluentValidation;
using MediatR;
using Microsoft.Extensions.Logging;
using ElleTra.Application.Features.CarteirasCobranca.Queries;
using ElleTra.Application.Interfaces.Context;
using ElleTra.Application.Interfaces.Factories;
using ElleTra.Application.Interfaces.Services;
using ElleTra.Application.Models.DTOs.Sicoob;
using ElleTra.Domain.Entities;
using ElleTra.Domain.Enums;
using ElleTra.Shared.Wrapper;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace ElleTra.Application.Features.Faturas.Queries
{
    public class ConsultarBoletoSicoobQuery : IRequest<IResponse<BoletoSicoobDto>>
    {
        public int NossoNumero { get; set; }
    }

    internal class ConsultarBoletoSicoobQueryHandler : RepoMapperCacheHandler, IRequestHandler<ConsultarBoletoSicoobQuery, IResponse<BoletoSicoobDto>>
    {
        private readonly IBancoApiFactory bancoApiFactory;
        private readonly ISender sender;

        public ConsultarBoletoSicoobQueryHandler(ICacheService cacheService, IMapper mapper, IElleTraContext repo, ILogger<RepoMapperCacheHandler> logger, IBancoApiFactory bancoApiFactory, ISender sender) : base(cacheService, mapper, repo, logger)
        {
            this.bancoApiFactory = bancoApiFactory;
            this.sender = sender;
        }

        public async Task<IResponse<BoletoSicoobDto>> Handle(ConsultarBoletoSicoobQuery request, CancellationToken cancellationToken)
        {
            try
            {
                // Obtendo os dados de carteira de cobrança padrão
                var rcarteira = await sender.Send(new CarteiraCobrancaPadraoQuery(), cancellationToken);
                if (!rcarteira.Succeeded)
                    return await Response<BoletoSicoobDto>.FailAsync(rcarteira.Messages);
                if (rcarteira.Data == null)
                    return await Response<BoletoSicoobDto>.FailAsync("Carteira de cobrança padrão não encontrada.");

                // Consultando os dados do boleto no Sicoob
                CarteiraCobranca carteira = rcarteira.Data;
                var ret = await bancoApiFactory.GetBancoApiService(carteira.TipoCobranca).ConsultarBoleto(request.NossoNumero, carteira.Id);
                if (!ret.Succeeded)
                    return await Response<BoletoSicoobDto>.FailAsync(ret.Messages);

                // Data is only checked for null here; the result below is read from Messages[0].
                if (ret.Data is null)
                    return await Response<BoletoSicoobDto>.FailAsync("Boleto não encontrado.");

                // Parses Messages[0] as a JSON object, takes its resultado property and
                // deserializes that into BoletoSicoobDto with camelCase names. For example, a
                // message of {"resultado":{"nossoNumero":123}} maps nossoNumero onto the DTO's
                // NossoNumero property. If Messages is empty or its first entry is not JSON, the
                // exception is caught below and returned as a failure.
                return await Response<BoletoSicoobDto>.SuccessAsync(JsonSerializer.Deserialize<BoletoSicoobDto>(JsonSerializer.Deserialize<JsonObject>(ret.Messages[0])["resultado"], new JsonSerializerOptions { PropertyNamingPolicy = JsonNamingPolicy.CamelCase }));
            }
            catch (Exception e)
            {
                logger.LogError(e, e.Message);
                return await Response<BoletoSicoobDto>.FailAsync(e.Message);
            }
        }
    }
}
