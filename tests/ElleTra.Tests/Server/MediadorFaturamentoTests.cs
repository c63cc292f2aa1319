/*
 * Calls billing, generation-data and installation managers the way the client does: over the
 * server's HTTP client, signed in as the seeded administrator. Slip registration is answered by
 * the local bank service the fixture starts. Each test makes its own contracts or installation
 * numbers and reads the outcome back from the database through the fixture helpers.
 */
using ElleTra.Application.Features.Instalacoes.Queries;
using ElleTra.Application.Features.Titulos.Commands;
using ElleTra.Application.Models.DTOs;
using ElleTra.Domain.Entities;
using ElleTra.Domain.Enums;
using ElleTra.Infra.Client.Managers.DadosGeracaoDistribuida;
using ElleTra.Infra.Client.Managers.Instalacoes;
using ElleTra.Infra.Client.Managers.Titulos;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using static ElleTra.Tests.Server.ServidorFixture<ElleTra.Tests.Server.MediadorFaturamentoTests>;

namespace ElleTra.Tests.Server;

/// <summary>The billing manager methods that no page calls, on the real server and the bank stand-in.</summary>
public class MediadorFaturamentoTests(ServidorFixture<MediadorFaturamentoTests> servidor) : IClassFixture<ServidorFixture<MediadorFaturamentoTests>>
{
    [Fact]
    public async Task EmitirFaturaAsync_cria_o_titulo_do_contrato_e_o_registra_no_banco()
    {
        var contrato = await servidor.Servicos.NovoContrato();
        var vencimento = DateOnly.FromDateTime(DateTime.Today.AddDays(10));

        // The invoice names the installation and client, not the contract; the server finds the
        // contract and its wallet from them.
        var id = Ok(await servidor.Admin.GetRequiredService<ITituloManager>().EmitirFaturaAsync(new EmitirFaturaCommand
        {
            InstalacaoId = contrato.InstalacaoId, ClienteId = contrato.ClienteId, Vencimento = vencimento, Valor = 150m, Consumo = 300, Compensado = 200
        }));

        var titulo = Assert.Single(await servidor.Servicos.TitulosDo(contrato));
        Assert.Equal((id, contrato.CarteiraCobrancaId, vencimento, 150m), (titulo.Id, titulo.CarteiraCobrancaId, titulo.DataVencimento.Value, titulo.ValorTitulo.Value));
        Assert.Equal(EstadoTitulo.EmAberto, titulo.Estado);
        Assert.NotNull(titulo.NossoNumero);
        // A 47-character linha digitável shows that the bank service answered the registration.
        Assert.Equal(47, titulo.LinhaDigitavel.Length);
    }

    [Fact]
    public async Task EnviarTitulosAsync_registra_os_titulos_e_rejeita_o_que_o_banco_recusa()
    {
        var contrato = await servidor.Servicos.NovoContrato();
        var bom = await servidor.Servicos.NovoTitulo(contrato, EstadoTitulo.Criado);
        // A slip of value 0 is the one the bank refuses.
        var semValor = await servidor.Servicos.NovoTitulo(contrato, EstadoTitulo.Criado, valor: 0m);

        // Both slips go in one call, and the answer lists the slips as sent.
        var enviados = Ok(await servidor.Admin.GetRequiredService<ITituloManager>().EnviarTitulosAsync([bom.Id, semValor.Id]));

        var registrado = enviados.Single(x => x.Id == bom.Id);
        Assert.Equal(EstadoTitulo.EmAberto, registrado.Estado);
        // The registered slip carries a 44-character barcode.
        Assert.Equal(44, registrado.CodigoBarras.Length);
        var titulos = await servidor.Servicos.TitulosDo(contrato);
        // titulos[0] is the good slip because it was created first and TitulosDo orders by Id.
        Assert.Equal(registrado.NossoNumero, titulos[0].NossoNumero);
        // The refused slip is stored as Rejeitado, with the bank's reason text.
        Assert.Equal((EstadoTitulo.Rejeitado, "O valor do boleto deve ser maior que zero."), (titulos[1].Estado, titulos[1].MotivoOcorrenciaTexto));
    }

    [Fact]
    public async Task SavarDadoGD_no_mesmo_periodo_atualiza_o_dado_gravado()
    {
        var dados = servidor.Admin.GetRequiredService<IDadosGeracaoDistribuidaManager>();
        // The installation number starts with "70", unlike the "30" of contract installations.
        // April 2026 is the period saved twice.
        var dado = new DadoGeracaoDistribuidaDto { Instalacao = $"70{MediadorDados.Proximo():D8}", Modalidade = "Autoconsumo", PeriodoMes = 4, PeriodoAno = 2026, Compensacao = 120 };

        var id = Ok(await dados.SavarDadoGD(dado));
        // The same period and installation are saved again with a new value, and the same id must
        // come back.
        dado.Compensacao = 180;
        Assert.Equal(id, Ok(await dados.SavarDadoGD(dado)));

        var gravado = await servidor.Servicos.NoContexto(db => db.DadosGeracaoDistribuida.AsNoTracking().SingleAsync(x => x.Instalacao == dado.Instalacao));
        // The month and year are stored as the first day of that month, and the value is the
        // second one saved.
        Assert.Equal((id, new DateOnly(2026, 4, 1), 180m), (gravado.Id, gravado.Periodo, gravado.Compensacao.Value));
    }

    [Fact]
    public async Task ObterConsumidorasDiponiveisPorUsinaAsync_deixa_de_fora_as_ja_ligadas_a_usina()
    {
        // Four fresh installations: two act as plants and two as consumers.
        var usina = (await servidor.Servicos.NovoContrato()).InstalacaoId;
        var outraUsina = (await servidor.Servicos.NovoContrato()).InstalacaoId;
        var ligada = (await servidor.Servicos.NovoContrato()).InstalacaoId;
        var ligadaAOutra = (await servidor.Servicos.NovoContrato()).InstalacaoId;
        // ligada is linked to usina, and ligadaAOutra only to the other plant.
        await servidor.Servicos.Adicionar(new ConsumidoraGeradora { GeradoraId = usina, ConsumidoraId = ligada, Quota = 50 });
        await servidor.Servicos.Adicionar(new ConsumidoraGeradora { GeradoraId = outraUsina, ConsumidoraId = ligadaAOutra, Quota = 50 });
        var instalacoes = servidor.Admin.GetRequiredService<IInstalacaoManager>();

        // Without CarregarConectadas, consumers already linked to this plant are left out, while
        // those linked to another plant stay available.
        var disponiveis = Ok(await instalacoes.ObterConsumidorasDiponiveisPorUsinaAsync(new ConsumidorasDiponiveisPorUsinaQuery { UsinaId = usina })).Select(x => x.Id);
        var todas = Ok(await instalacoes.ObterConsumidorasDiponiveisPorUsinaAsync(new ConsumidorasDiponiveisPorUsinaQuery { UsinaId = usina, CarregarConectadas = true })).Select(x => x.Id);

        Assert.Contains(ligadaAOutra, disponiveis);
        Assert.DoesNotContain(ligada, disponiveis);
        // With CarregarConectadas set, the linked consumer is listed too.
        Assert.Contains(ligada, todas);
    }
}
