/*
 * Exercises contract requests and the notifications the server handles, through the server's own
 * mediator and publisher. Each test builds a fresh active contract with NovoContrato and its slips
 * with NovoTitulo. The state is then reread in new scopes with ContratoLido and TitulosDo, so the
 * asserts see committed rows. Slip order in TitulosDo follows Id, which several asserts rely on.
 */
using ElleTra.Application.Features.Contratos.Commands;
using ElleTra.Application.Features.DadosGeracaoDistribuida.Events;
using ElleTra.Application.Features.Faturas.Commands;
using ElleTra.Application.Features.Titulos.Events;
using ElleTra.Application.Models.DTOs;
using ElleTra.Domain.Entities;
using ElleTra.Domain.Enums;
using Microsoft.EntityFrameworkCore;
using static ElleTra.Tests.Server.ServidorFixture<ElleTra.Tests.Server.MediadorContratosTests>;

namespace ElleTra.Tests.Server;

/// <summary>A contract's requests and events that no screen sends: cancel, deactivate, import, slips.</summary>
public class MediadorContratosTests(ServidorFixture<MediadorContratosTests> servidor) : IClassFixture<ServidorFixture<MediadorContratosTests>>
{
    /// <summary>
    /// Rereads the contract untracked by its Id, so the status checked is the stored one.
    /// </summary>
    private Task<Contrato> ContratoLido(Contrato contrato) =>
        servidor.Servicos.NoContexto(db => db.Contratos.AsNoTracking().SingleAsync(x => x.Id == contrato.Id));

    [Fact]
    public async Task CancelarContrato_recusa_com_titulo_em_aberto_e_cancela_quando_todos_estao_quitados_ou_cancelados()
    {
        var contrato = await servidor.Servicos.NovoContrato();
        // One open slip blocks cancelling; the cancelled one beside it must not.
        var aberto = await servidor.Servicos.NovoTitulo(contrato, EstadoTitulo.EmAberto);
        await servidor.Servicos.NovoTitulo(contrato, EstadoTitulo.Cancelado);

        // While a slip is open the command is refused, and the status stays Ativo.
        Recusado(await servidor.EnviarAsync(new CancelarContratoCommand(contrato.Id)), "Não é possível cancelar o contrato ");
        Assert.Equal(EstadoContrato.Ativo, (await ContratoLido(contrato)).Status);

        // The open slip is settled directly in the database, leaving only settled and cancelled
        // slips.
        await servidor.Servicos.NoContexto(db => db.Titulos.Where(x => x.Id == aberto.Id).ExecuteUpdateAsync(s => s.SetProperty(x => x.Estado, EstadoTitulo.Liquidado)));
        Ok(await servidor.EnviarAsync(new CancelarContratoCommand(contrato.Id)));

        Assert.Equal(EstadoContrato.Cancelado, (await ContratoLido(contrato)).Status);
        // Cancelling the contract leaves both slips as they were, in Id order.
        Assert.Equal(new[] { EstadoTitulo.Liquidado, EstadoTitulo.Cancelado }, (await servidor.Servicos.TitulosDo(contrato)).Select(x => x.Estado));
    }

    [Fact]
    public async Task DesativarContrato_inativa_o_contrato_e_deixa_os_titulos_em_aberto()
    {
        var contrato = await servidor.Servicos.NovoContrato();
        await servidor.Servicos.NovoTitulo(contrato, EstadoTitulo.EmAberto);

        // Deactivating does not require settled slips.
        Ok(await servidor.EnviarAsync(new DesativarContratoCommand { ContratoId = contrato.Id }));

        Assert.Equal(EstadoContrato.Inativo, (await ContratoLido(contrato)).Status);
        // The open slip is not touched by the deactivation.
        Assert.Equal(EstadoTitulo.EmAberto, Assert.Single(await servidor.Servicos.TitulosDo(contrato)).Estado);
    }

    [Fact]
    public async Task ImportarFaturasContrato_importa_so_os_titulos_de_nosso_numero_novo()
    {
        var contrato = await servidor.Servicos.NovoContrato();
        // This slip has the contract's wallet but no ContratoId, so TitulosDo does not list it.
        // Its nosso número, 900001 + contract id × 10, differs per contract.
        var existente = await servidor.Servicos.Adicionar(new Titulo { CarteiraCobrancaId = contrato.CarteiraCobrancaId, NossoNumero = 900001 + contrato.Id * 10 });
        TituloDto Fatura(int nossoNumero) => new() { NossoNumero = nossoNumero, ValorTitulo = 75m, Estado = EstadoTitulo.EmAberto };

        // One invoice repeats the existing nosso número and one uses the next, so only the new
        // number should be imported.
        Ok(await servidor.EnviarAsync(new ImportarFaturasContratoCommand { ContratoId = contrato.Id, Faturas = [Fatura(existente.NossoNumero.Value), Fatura(existente.NossoNumero.Value + 1)] }));

        // A single slip on the contract means the repeated number was skipped.
        var importado = Assert.Single(await servidor.Servicos.TitulosDo(contrato));
        Assert.Equal(existente.NossoNumero + 1, importado.NossoNumero);
        Assert.True(importado.Importado);
        // The imported slip takes client and wallet from the contract, and value and state from
        // the invoice.
        Assert.Equal((contrato.ClienteId, contrato.CarteiraCobrancaId, EstadoTitulo.EmAberto, 75m), (importado.ClienteId.Value, importado.CarteiraCobrancaId, importado.Estado, importado.ValorTitulo.Value));
    }

    [Fact]
    public async Task DadoGeracaoAdicionado_emite_e_registra_a_fatura_do_contrato_ativo_para_daqui_a_sete_dias()
    {
        var contrato = await servidor.Servicos.NovoContrato();
        // The event identifies the contract by installation number, so the number is read from the
        // contract's installation.
        var numero = await servidor.Servicos.NoContexto(db => db.Instalacoes.Where(x => x.Id == contrato.InstalacaoId).Select(x => x.NumeroInstalacao).SingleAsync());

        // Publishing runs the notification handlers in a scope of their own, and the slip must
        // exist when the call returns.
        await servidor.Servicos.Publicar(new DadoGeracaoAdicionadoEvent { Dado = new DadoGeracaoDistribuidaDto { Instalacao = numero, PeriodoMes = 3, PeriodoAno = 2026, Consumo = 300, Compensacao = 200 } });

        var titulo = Assert.Single(await servidor.Servicos.TitulosDo(contrato));
        // Due seven days from today, unlike the ten days NovoTitulo uses.
        Assert.Equal(DateOnly.FromDateTime(DateTime.Today.AddDays(7)), titulo.DataVencimento);
        // 200 kWh at the contract's 0,80 less its 10 %.
        Assert.Equal(144m, titulo.ValorTitulo);
        Assert.Equal(EstadoTitulo.EmAberto, titulo.Estado);
        // A filled nosso número shows that the slip was registered with the bank service.
        Assert.NotNull(titulo.NossoNumero);
    }

    [Fact]
    public async Task TituloEnviado_copia_no_titulo_o_que_o_banco_devolveu()
    {
        var contrato = await servidor.Servicos.NovoContrato();
        // The slip starts as Criado, so the state asserted afterwards comes from the event.
        var titulo = await servidor.Servicos.NovoTitulo(contrato, EstadoTitulo.Criado);

        // The event carries the bank's answer for the slip of the same Id: state, nosso número and
        // linha digitável.
        await servidor.Servicos.Publicar(new TituloEnviadoEvent
        {
            Titulo = new TituloDto
            {
                Id = titulo.Id, ContratoId = contrato.Id, ClienteId = contrato.ClienteId, CarteiraCobrancaId = contrato.CarteiraCobrancaId,
                ValorTitulo = titulo.ValorTitulo, DataVencimento = titulo.DataVencimento, Estado = EstadoTitulo.EmAberto,
                NossoNumero = 123, LinhaDigitavel = "75691234012345678901234567890123456789012345678"
            }
        });

        var lido = Assert.Single(await servidor.Servicos.TitulosDo(contrato));
        Assert.Equal((EstadoTitulo.EmAberto, 123), (lido.Estado, lido.NossoNumero.Value));
        // The 47-character line is stored exactly as sent.
        Assert.Equal("75691234012345678901234567890123456789012345678", lido.LinhaDigitavel);
    }
}
