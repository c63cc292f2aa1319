/*
 * Registers newly emitted titles with the bank and records the result on each title. Titles are
 * loaded by Id together with their wallet, bank and client location. Each one is mapped to
 * BoletoSicoobDto and sent through the bank API chosen by its wallet's TipoCobranca. A rejected
 * slip marks the title Rejeitado with the bank's messages, and an accepted one receives its
 * barcode, digitable line, NossoNumero and the state EmAberto.
 */
using AutoMapper;
using MediatR;
using ElleTra.Application.Interfaces.Context;
using ElleTra.Application.Interfaces.Factories;
using ElleTra.Application.Interfaces.Services;
using Microsoft.Extensions.Logging;
using ElleTra.Domain.Entities;
using ElleTra.Domain.Enums;
using ElleTra.Application.Models.DTOs.Sicoob;
using Microsoft.EntityFrameworkCore;
using ElleTra.Application.Models.DTOs;

namespace ElleTra.Application.Features.Titulos.Events
{
    public class TitulosEmitidosEvent : INotification
    {
        public int[] TitulosIds { get; set; }
    }

    internal class TitulosEmitidosEventHandler(
                                IElleTraContext repo,
                                IBancoApiFactory bancoApiFactory,
                                ISender sender,
                                ILogger<TitulosEmitidosEventHandler> logger,
                                IMapper mapper) : INotificationHandler<TitulosEmitidosEvent>
    {
        public async Task Handle(TitulosEmitidosEvent notification, CancellationToken cancellationToken)
        {
            try
            {
                // Ids that match no stored title are simply absent from the list, so they are not
                // processed.
                var titulos = await repo.Titulos
                    .Include(x => x.CarteiraCobranca)
                    .ThenInclude(x => x.Banco)
                    .Include(x => x.Cliente)
                    .ThenInclude(x => x.Municipio)
                    .ThenInclude(x => x.Uf)
                    .Where(x => notification.TitulosIds.Contains(x.Id))
                    .ToListAsync();

                foreach (var titulo in titulos)
                {
                    var carteiraCobranca = titulo.CarteiraCobranca;

                    var _bancoApi = bancoApiFactory.GetBancoApiService(carteiraCobranca.TipoCobranca);

                    var map = mapper.Map<BoletoSicoobDto>(titulo);

                    // After mapping, the payer's address fields are overwritten with the title's
                    // own address properties.
                    map.Pagador.Endereco = titulo.EnderecoCompleto;
                    map.Pagador.Cidade = titulo.Cidade;
                    map.Pagador.Cep = titulo.Cep;
                    map.Pagador.Uf = titulo.Uf;

                    var sicoob = await _bancoApi.IncluirBoleto(map, carteiraCobranca.Id);

                    if (!sicoob.Succeeded)
                    {
                        logger.LogError(string.Join("; ", sicoob.Messages));

                        titulo.Estado = EstadoTitulo.Rejeitado;
                        titulo.MotivoOcorrenciaTexto = string.Join("; ", sicoob.Messages);
                        continue;
                    }

                    var titSicoob = sicoob.Data;

                    titulo.CodigoBarras = titSicoob.CodigoBarras;
                    titulo.LinhaDigitavel = titSicoob.LinhaDigitavel;
                    titulo.Estado = EstadoTitulo.EmAberto;
                    titulo.NossoNumero = titSicoob.NossoNumero;

                    // Saving after each accepted slip keeps registrations already made at the bank
                    // stored even if a later title throws; CancellationToken.None stops
                    // cancellation from interrupting these writes.
                    await repo.SaveChangesAsync(CancellationToken.None);

                    // Spaces consecutive bank calls by 60 milliseconds; no delay follows a
                    // rejection.
                    await Task.Delay(60);
                }

                // Persists rejections that no later per-title save picked up, such as when the
                // last title is rejected.
                await repo.SaveChangesAsync(CancellationToken.None);
            }
            catch (Exception ex)
            {
                logger.LogError(ex.Message);
            }
        }
    }
}
