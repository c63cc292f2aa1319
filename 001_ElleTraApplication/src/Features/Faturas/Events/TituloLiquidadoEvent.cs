/*
 * Settles a título when its liquidation is reported: the row matching NossoNumero is set to
 * Liquidado and paid, a Recebimento is added for its value into the CarteiraCobranca's
 * DestinoConta, that account's Saldo grows by the same amount, and all three changes go out in one
 * SaveChangesAsync. A missing título or any exception is only logged.
 */
using AutoMapper;
using MediatR;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using ElleTra.Application.Interfaces.Context;
using ElleTra.Application.Interfaces.Factories;
using ElleTra.Application.Models.DTOs;
using ElleTra.Domain.Entities;
using ElleTra.Domain.Enums;
using ElleTra.Shared.Wrapper;

namespace ElleTra.Application.Features.Faturas.Events;
public class TituloLiquidadoEvent : INotification
{
    public TituloDto Titulo { get; set; }
}

internal class TituloLiquidadoEventHandler : INotificationHandler<TituloLiquidadoEvent>
{
    private readonly IElleTraContext repo;
    private readonly IBancoApiFactory bancoApiFactory;
    private readonly ISender sender;
    private readonly ILogger<TituloLiquidadoEventHandler> logger;
    private readonly IMapper mapper;

    public TituloLiquidadoEventHandler(IElleTraContext repo, IBancoApiFactory bancoApiFactory, ISender sender, ILogger<TituloLiquidadoEventHandler> logger, IMapper mapper)
    {
        this.repo = repo;
        this.bancoApiFactory = bancoApiFactory;
        this.sender = sender;
        this.logger = logger;
        this.mapper = mapper;
    }

    public async Task Handle(TituloLiquidadoEvent notification, CancellationToken cancellationToken)
    {

        try
        {
            // Contrato and CarteiraCobranca.DestinoConta are loaded because the discount and the
            // account balance are read below.
            var fatura = await repo.Titulos
                .Include(x => x.Contrato)
                .Include(x => x.CarteiraCobranca)
                      .ThenInclude(x => x.DestinoConta)
                .FirstOrDefaultAsync(x => x.NossoNumero == notification.Titulo.NossoNumero);

            if (fatura == null)
            {
                logger.LogError($"Titulo com NossoNumero {notification.Titulo.NossoNumero} não encontrado");
                return;
            }

            // One timestamp feeds DataCredito, DataUltimaAlteracao and the Recebimento's
            // DataCadastro, so all share the same instant.
            var agora = DateTime.Now;
            fatura.Estado = EstadoTitulo.Liquidado;
            fatura.DataCredito = DateOnly.FromDateTime(agora);
            fatura.DataUltimaAlteracao = agora;
            fatura.Pago = true;
            // ValorPago comes from the notification, while the Recebimento below takes
            // ValorTitulo.
            fatura.ValorPago = notification.Titulo.ValorPago;

            // ValorTitulo.Value throws when ValorTitulo is null, and the catch then logs it with
            // nothing saved; a null Contrato gives DescontoAplicado 0.
            var recebimentoLiquidacao = new Recebimento(){
                DataPagamento = notification.Titulo.DataCredito,
                Origem = OrigemRecebimento.EnergiaInjetada,
                CaixaDestinoId = fatura.CarteiraCobranca.DestinoContaId,
                ContratoId = fatura.ContratoId,
                Valor = fatura.ValorTitulo.Value,
                Situacao = SituacaoRecebimento.Liquidada,
                ClienteId = fatura.ClienteId,
                DataCadastro = agora,
                Descricao = $"Recebimento do título {fatura.NossoNumero}",
                DescontoAplicado = fatura.Contrato?.Desconto ?? 0,
                ModoPagamento = ModoPagamento.Boleto
            };

            // E.g. a Saldo of 1000.00 and a ValorTitulo of 250.00 leave 1250.00.
            fatura.CarteiraCobranca.DestinoConta.Saldo += recebimentoLiquidacao.Valor;

            await repo.Recebimentos.AddAsync(recebimentoLiquidacao);


            await repo.SaveChangesAsync();
        }
        catch (Exception e)
        {
            // Logs and swallows, so the publisher does not see the failure.
            logger.LogError(e, e.Message);
        }
    }
}
