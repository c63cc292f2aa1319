/*
 * Generates bank slips in a batch for every installation listed in a billing prospect. The
 * prospect's wallet is fetched first, and its TipoCobranca selects the bank API service. That
 * service turns each entry in DadosFaturar into a Titulo, using the prospect's reference month,
 * year and due date. Entries that fail are recorded and skipped, the successful titles are saved
 * together, and TitulosEmitidosEvent is published with their Ids so they get registered at the
 * bank.
 */
using AutoMapper;
using MediatR;
using Microsoft.Extensions.Logging;
using ElleTra.Application.Features.CarteirasCobranca.Queries;
using ElleTra.Application.Features.Instalacoes.Queries;
using ElleTra.Application.Features.Titulos.Events;
using ElleTra.Application.Interfaces.Context;
using ElleTra.Application.Interfaces.Factories;
using ElleTra.Application.Interfaces.Services;
using ElleTra.Application.Models.DTOs;
using ElleTra.Domain.Entities;
using ElleTra.Domain.Enums;
using ElleTra.Shared.Wrapper;
using System.ComponentModel.DataAnnotations;

namespace ElleTra.Application.Features.Titulos.Commands
{
    public class EmitirFaturasPorPropectoCommand : IRequest<IResponse<RetornoEmissaoFaturasDto>>
    {
        /// <summary>
        /// Supplies the wallet Id, the reference month and year, the due date and the DadosFaturar
        /// entries to bill.
        /// </summary>
        public ProspectoCobrancaDto Prospecto { get; set; }
    }

    internal class EmitirFaturasPorProspectoHandler : RepoMapperCacheHandler, IRequestHandler<EmitirFaturasPorPropectoCommand, IResponse<RetornoEmissaoFaturasDto>>
    {
        private readonly ISender sender;
        private readonly IPublisher publisher;
        private readonly IBancoApiFactory bancoApiFactory;

        public EmitirFaturasPorProspectoHandler(ICacheService cacheService,
                                                IMapper mapper,
                                                IElleTraContext repo,
                                                ISender sender,
                                                ILogger<EmitirFaturasPorProspectoHandler> logger,
                                                IPublisher publisher,
                                                IBancoApiFactory bancoApiFactory) : base(cacheService, mapper, repo, logger)
        {
            this.sender = sender;
            this.publisher = publisher;
            this.bancoApiFactory = bancoApiFactory;
        }

        public async Task<IResponse<RetornoEmissaoFaturasDto>> Handle(EmitirFaturasPorPropectoCommand request, CancellationToken cancellationToken)
        {
            try
            {
                //retorno
                var ret = new RetornoEmissaoFaturasDto();

                // If this wallet query fails, the handler stops before generating any title.
                var carteiraRet = await sender.Send(new ObterCarteiraCobrancaImpressaoQuery(request.Prospecto.CarteiraCobrancaId));

                if (!carteiraRet.Succeeded)
                {
                    return await Response<RetornoEmissaoFaturasDto>.FailAsync("Não foi possível obter a carteira de cobrança");
                }

                var carteiraCobranca = carteiraRet.Data;

                var prospecto = request.Prospecto;

                var bancoService = bancoApiFactory.GetBancoApiService(carteiraCobranca.TipoCobranca);

                List<Titulo> TitulosEmitidos = [];

                // Each entry is isolated: a failed result or an exception adds a message to
                // ret.Problemas and the loop moves on, so one bad installation does not stop the
                // rest.
                foreach (var item in request.Prospecto.DadosFaturar)
                {
                    try
                    {
                        var retorno = await bancoService.GerarBoletoFatura(item, prospecto.MesRef, prospecto.AnoRef, prospecto.Vencimento);
                        var titulo = retorno.Data;

                        //falhou
                        if (!retorno.Succeeded)
                        {
                            logger.LogError(string.Join(Environment.NewLine, retorno.Messages));
                            ret.Problemas.Add(string.Join(Environment.NewLine, retorno.Messages));
                            continue;
                        }

                        //sucesso
                        TitulosEmitidos.Add(titulo);
                        // The title is only added to the context here; nothing is written until
                        // the single save after the loop.
                        repo.Titulos.Add(titulo);
                    }
                    catch (Exception ex)
                    {
                        logger.LogError(ex, $"Erro ao gerar fatura para a instalação " + item.NumeroInstalacao + ". Erro: " + ex.Message);
                        ret.Problemas.Add("Erro ao gerar fatura para a instalação " + item.NumeroInstalacao + ". Erro: " + ex.Message);
                        continue;
                    }
                }

                // One save covers the whole batch; if it throws, none of the generated titles is
                // stored and the outer catch returns a failure.
                await repo.SaveChangesAsync();

                // The Ids are read after saving because the database assigns them; if every entry
                // failed, the event carries an empty array.
                await publisher.Publish(new TitulosEmitidosEvent { TitulosIds = TitulosEmitidos.Select(x => x.Id).ToArray() });

                // The response succeeds even when some entries failed, so callers must inspect
                // Problemas to see which installations were not billed.
                return await Response<RetornoEmissaoFaturasDto>.SuccessAsync(ret);
            }
            catch (Exception ex)
            {
                logger.LogError(ex, ex.Message);
                return await Response<RetornoEmissaoFaturasDto>.FailAsync(ex.Message);
            }
        }
    }
}
