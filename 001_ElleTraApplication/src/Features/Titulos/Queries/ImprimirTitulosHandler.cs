/*
 * Builds the printable bill data for the titles whose ids arrive in the query. System configs are
 * fetched once. The titles are then loaded with their client, contract and installation graph, and
 * each one is mapped to a DTO. Each DTO is filled with formatted fields, the collection wallet's
 * logo, a chart of the past year's generation data, the billing address and consumption figures,
 * and its title is flagged as printed. All flags are saved in one call at the end, and any
 * exception is logged and returned as a failure response.
 */
using AutoMapper;
using MediatR;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using ElleTra.Application.Extentions;
using ElleTra.Application.Features.CarteirasCobranca.Queries;
using ElleTra.Application.Features.Configs.Queries;
using ElleTra.Application.Interfaces.Context;
using ElleTra.Application.Interfaces.Services;
using ElleTra.Application.Models;
using ElleTra.Application.Models.DTOs;
using ElleTra.Domain.Entities;
using ElleTra.Domain.Enums;
using ElleTra.Shared.Wrapper;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace ElleTra.Application.Features.Titulos.Queries
{

    /// <summary>
    /// Request handler whose base class supplies the mapper, repo and logger used below; the sender
    /// lets it dispatch other MediatR queries from inside this one.
    /// </summary>
    internal class ImprimirTitulosHandler : RepoMapperCacheHandler, IRequestHandler<ImprimirTitulosQuery, IResponse<List<TituloImpressaoDto>>>
    {
        private readonly ISender sender;
        public ImprimirTitulosHandler(ICacheService cacheService,
               IMapper mapper,
               IElleTraContext repo,
               ISender sender,
               ILogger<ImprimirTitulosHandler> logger) : base(cacheService, mapper, repo, logger)
        {
            this.sender = sender;
        }

        public async Task<IResponse<List<TituloImpressaoDto>>> Handle(ImprimirTitulosQuery request, CancellationToken cancellationToken)
        {
            try
            {
                // Fetched once before the loop because the company name and CNPJ are the same on
                // every title.
                var dadosConfigs = await sender.Send(new ObterConfigsQuery());

                // The loop reads client and installation addresses down to the state, so these
                // navigations are loaded here in one query. Ids with no matching row are simply
                // absent from the result, and no ordering is applied.
                var titulos = await repo.Titulos.Include(x => x.CarteiraCobranca)
                                                .Include(x => x.Cliente).ThenInclude(x => x.Municipio).ThenInclude(x => x.Uf)
                                                .Include(x => x.Contrato).ThenInclude(x => x.Instalacao).ThenInclude(x => x.TipoInstalacao)
                                                .Include(x => x.Contrato).ThenInclude(x => x.Instalacao).ThenInclude(x => x.Municipio).ThenInclude(x => x.Uf)
                                                .Where(x => request.Ids.Contains(x.Id))
                                                .ToListAsync();

                var list = new List<TituloImpressaoDto>();

                foreach (var item in titulos)
                {
                    // One extra request per title, so N titles cost N wallet lookups.
                    var dadosCarteira = await sender.Send(new ObterCarteiraCobrancaImpressaoQuery(item.CarteiraCobrancaId));

                    var t = mapper.Map<TituloImpressaoDto>(item);

                    if (!string.IsNullOrEmpty(item.LinhaDigitavel))
                    {
                        t.LinhaDigitavel = item.LinhaDigitavel.FormatarLinhaDigitavel();
                    }
                    t.Logo = dadosCarteira.Data.LogoEnderecoBoleto.ToB64ImgSrc();

                    // The chart window runs from the same day one year earlier up to the emission
                    // date, both ends inclusive; a null DataEmissao throws here and fails the
                    // whole request through the catch.
                    var DataInicio = item.DataEmissao!.Value.AddYears(-1);
                    var DataFim = item.DataEmissao!.Value;

                    // Only records with positive Compensacao, created by file import or manually,
                    // inside the window are kept. Savings are consumption times the contract
                    // discount rate plus compensation: Consumo 200, Desconto 15 and Compensacao 50
                    // give 200 × 0.15 + 50 = 80. The label pads the month, so month 3 becomes
                    // "03-" followed by the year. Ordering by Periodo keeps the bars
                    // chronological.
                    var dados = await repo.DadosGeracaoDistribuida
                                           .Where(x => x.Instalacao!.Equals(t.NumInstalacao)
                                           && ((x.Compensacao > 0 && (x.Modo == ModoDadoGeracao.ImportadoAqruivoGD || x.Modo == ModoDadoGeracao.Manual))
                                           && (x.Periodo >= DataInicio && x.Periodo <= DataFim)))

                                           .Select(x => new
                                           {
                                               x.Periodo,
                                               label = $"{x.PeriodoMes.ToString().PadLeft(2, '0')}-{x.PeriodoAno}",
                                               consumo = x.Consumo,
                                               economia = x.Consumo * (item.Contrato.Desconto / 100m) + x.Compensacao,
                                               injetado = x.Compensacao
                                           })
                                           .OrderBy(x => x.Periodo)
                                           .ToListAsync();

                    // Negative savings are only written to the console; they are still charted.
                    if (dados.Any(x => x.economia < 0))
                    {
                        System.Console.WriteLine("Economia negativa");
                    }

                    var rgba_u = "rgba(80, 80, 255, 0.9)";
                    var rgba_l = "rgba(80, 255, 80, 0.9)";
                    // Anonymous chart payload with shared labels and two bar datasets, consumption
                    // and savings, each using one colour for fill and border.
                    t.DadosGrafico = new
                    {
                      labels = dados.Select(x => x.label).ToArray(),
                      datasets = new object[]
                      {
                                    new {
                                        label = "Concessionária",
                                        data = dados.Select(x => x.consumo).ToArray(),
                                        backgroundColor = rgba_u,
                                        borderColor = rgba_u,
                                        borderWidth = 1,
                                        barPercentage = 50
                                    },
                                    new {
                                        label = "Economia DORNENIA",
                                        data = dados.Select(x => x.economia).ToArray(),
                                        backgroundColor = rgba_l,
                                        borderColor = rgba_l,
                                        borderWidth = 1,
                                        barPercentage = 50
                                    }
                      }
                    };

                    // Uses the client's own address when the installation is flagged as sharing
                    // it, otherwise the installation's address.
                    if (item.Contrato.Instalacao.MesmoEnderecoCliente)
                    {
                        t.EndLogradouroCliente = $"{item.Cliente.EndLogradouro} - {item.Cliente.EndNumero} {item.Cliente.EndComplemento}";
                        t.EndBairroCliente = item.Cliente.EndBairro;
                        t.EndCepCliente = item.Cliente.EndCep.FormatarCep();
                        t.EndMunicipioUfCliente = $"{item.Cliente.Municipio.Nome} - {item.Cliente.Municipio.Uf.Sigla}";
                    }
                    else
                    {
                        t.EndLogradouroCliente = $"{item.Contrato.Instalacao.EndLogradouro} - {item.Contrato.Instalacao.EndNumero} {item.Contrato.Instalacao.EndComplemento}";
                        t.EndBairroCliente = item.Contrato.Instalacao.EndBairro;
                        t.EndCepCliente = item.Contrato.Instalacao.EndCep.FormatarCep();
                        t.EndMunicipioUfCliente = $"{item.Contrato.Instalacao.Municipio.Nome} - {item.Contrato.Instalacao.Municipio.Uf.Sigla}";
                    }

                    // A missing client number prints as an empty string.
                    t.NumCliente = item.Cliente.NumeroClienteConcessionaria ?? "";
                    t.NumInstalacao = item.Contrato.Instalacao.NumeroInstalacao;
                    t.CpfCnpjCliente = item.Cliente.CpfCnpj.FormatarCpfCnpj();
                    t.NomeEmpresa = dadosConfigs.RazaoSocial;
                    t.CnpjEmpresa = dadosConfigs.Cnpj.FormatarCpfCnpj();

                    // "#0" prints a whole number, so 123.6 becomes "124"; a null consumption
                    // leaves the field null.
                    t.ConsumoTotal = item.Consumo?.ToString("#0");
                    // A null consumption counts as 0 here, giving a value of 0.
                    t.ValorConsumoTotal = item.Contrato.ValorKwh * item.Consumo.GetValueOrDefault();
                    t.Injetado = item.Compensado?.ToString("#0");
                    // Null if either side is null; otherwise 300 consumed minus 120 compensated
                    // gives 180.
                    var tConsumoConcessionaria = item?.Consumo - item?.Compensado;
                    t.ConsumoConcessionaria = tConsumoConcessionaria?.ToString("#0");
                    // A discount of 15 prints as "15%".
                    t.Desconto = item.Contrato.Desconto.ToString("#0") + "%";
                    t.SubTotal = item.ValorSemDesconto ?? t.ValorTotal;
                    // Throws if ValorTitulo is null, which fails the whole batch.
                    t.ValorTotal = item.ValorTitulo.Value;
                    // Imported titles show no discount; otherwise 100 without discount minus 85
                    // billed gives 15.
                    t.DescontoValor = t.Importado ? 0 : item.ValorSemDesconto.Value - item.ValorTitulo.Value;

                    t.ValorKwh = item.Contrato.ValorKwh;
                    // Both the kWh price and the utility kWh price take the contract's price.
                    t.ValorKwhConcessionaria = item.Contrato.ValorKwh;
                    t.ValorConsumoConcessionaria = item.Contrato.ValorKwh * (item?.Consumo - item?.Compensado).GetValueOrDefault();

                    list.Add(t);

                    // Only changes the tracked entity; nothing is persisted until the single save
                    // after the loop, so an exception on any title leaves every title unflagged.
                    item.Impresso = true;
                }

                await repo.SaveChangesAsync();

                return await Response<List<TituloImpressaoDto>>.SuccessAsync(list);
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Erro ao buscar titulos paginados");
                // The failure response carries both the exception message and its stack trace.
                return await Response<List<TituloImpressaoDto>>.FailAsync(new List<string> { ex.Message, ex.StackTrace });
            }
        }
    }
}
