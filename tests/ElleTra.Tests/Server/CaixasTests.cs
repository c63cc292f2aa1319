/*
 * Follows one cash desk through a whole day, run by the operator it is assigned to. As admin, the
 * test creates the desk and a bank account, then a user group and a user tied to both. It then
 * signs in as that user, opens the desk, moves money between the desk and the account, and closes
 * the desk with a PDF receipt. At the end the admin deletes the desk. Each balance check builds on
 * the one before it, so the steps only pass in this order.
 */
using System.Text;
using ElleTra.Application.Features;
using ElleTra.Application.Models;
using ElleTra.Application.Models.DTOs;
using ElleTra.Application.Models.Requests;
using ElleTra.Domain.Enums;
using ElleTra.Infra.Client.Managers.Contas;
using ElleTra.Infra.Client.Managers.GruposUsuarios;
using ElleTra.Infra.Client.Managers.Usuarios;
using Microsoft.Extensions.DependencyInjection;
using static ElleTra.Tests.Server.ServidorFixture<ElleTra.Tests.Server.CaixasTests>;

namespace ElleTra.Tests.Server;

/// <summary>A cash desk's day through ManipularCaixaDialog's calls, by the user it belongs to.</summary>
public class CaixasTests(ServidorFixture<CaixasTests> servidor) : IClassFixture<ServidorFixture<CaixasTests>>
{
    [Fact]
    public async Task Abrir_sangrar_ajustar_troco_e_fechar_com_recibo()
    {
        var admin = servidor.Admin.GetRequiredService<IContaManager>();
        var caixaId = Ok(await admin.SalvarAsync(new ContaDto { Descricao = "Caixa Balcão", Tipo = TipoConta.CaixaLocal, SaldoInicial = 200, Observacao = "" }));
        var contaId = Ok(await admin.SalvarAsync(new ContaDto { Descricao = "Conta Cofre", Tipo = TipoConta.Banco, SaldoInicial = 1000, Observacao = "" }));
        // The search is a dynamic filter expression over Descricao. It must match exactly the new
        // desk.
        Assert.Equal(caixaId, Assert.Single(Ok(await admin.ObterCaixasPaginadosAsync(new BasePagedQuery { Busca = "Descricao.Contains(\"Balcão\")" })).Itens).Id);
        // The admin's own user is linked to no desk here, and opening is expected to fail. The
        // operator below, whose user record names caixaId, opens successfully.
        Assert.False((await admin.AbrirCaixaAsync()).Succeeded);

        // The group holds only the Caixas.Listar permission. Every desk operation below must still
        // succeed for the desk's own user.
        var grupoId = Ok(await servidor.Admin.GetRequiredService<IGrupoUsuarioManager>().SalvarAsync(new GrupoUsuarioDto { Nome = "Operadores", Permissoes = ["Caixas.Listar"] }));
        Ok(await servidor.Admin.GetRequiredService<IUsuarioManager>().SalvarAsync(new UsuarioDto
        {
            Nome = "Operador", Email = "operador@teste.local", GrupoUsuarioId = grupoId, NovaSenhaHash = Utilidades.GetHashString("caixa123"),
            CaixaRecebimentoId = caixaId, CaixaDestinoFechamentoId = contaId
        }));
        var contas = (await servidor.EntrarAsync("operador@teste.local", "caixa123")).GetRequiredService<IContaManager>();
        // Reads both accounts through the operator's client and returns (desk balance, fixed
        // change, account balance) for tuple comparisons.
        async Task<(decimal Caixa, decimal Troco, decimal Conta)> Saldos()
        {
            var caixa = Ok(await contas.ObterAsync(caixaId));
            return (caixa.Saldo, caixa.TrocoFixo, Ok(await contas.ObterAsync(contaId)).Saldo);
        }

        Ok(await contas.AbrirCaixaAsync());
        Assert.True(Ok(await contas.ObterAsync(caixaId)).Aberto);

        // Raising the change by 100 moves 100 from the account into the desk: 200→300 and
        // 1000→900.
        Ok(await contas.AjustarTrocoAsync(new AjusteTrocoRequest(100, caixaId, contaId, TipoAjusteTroco.Aumentar)));
        Assert.Equal((300m, 100m, 900m), await Saldos());
        Ok(await contas.SangrarCaixaAsync(new SangriaCaixaRequest(50, caixaId, contaId)));
        Assert.Equal((250m, 100m, 950m), await Saldos());
        Ok(await contas.AjustarTrocoAsync(new AjusteTrocoRequest(40, caixaId, contaId, TipoAjusteTroco.Diminuir)));
        Assert.Equal((210m, 60m, 990m), await Saldos());
        // Asks to withdraw 500 while the desk holds 210, and the call must fail without changing
        // any balance.
        Assert.False((await contas.SangrarCaixaAsync(new SangriaCaixaRequest(500, caixaId, contaId))).Succeeded);

        var recibo = Ok(await contas.FecharCaixaUsuarioAsync(new FecharCaixaRequest(true)));
        Assert.Equal("%PDF", Encoding.ASCII.GetString(recibo.Bytes, 0, 4));
        Assert.EndsWith(".pdf", recibo.Nome);
        // Closing keeps the 60 of fixed change in the desk and sends the remaining 150 (210 − 60)
        // to the account: 990 + 150 = 1140.
        Assert.Equal((60m, 60m, 1140m), await Saldos());
        var fechado = Ok(await contas.ObterAsync(caixaId));
        Assert.False(fechado.Aberto);
        Assert.NotNull(fechado.UltimoFechamento);

        // After the delete, the desk must be gone from both the paged listing and the full list of
        // desks.
        Ok(await admin.ExcluirAsync(caixaId));
        Assert.Empty(Ok(await admin.ObterCaixasPaginadosAsync(new BasePagedQuery { Busca = "Descricao.Contains(\"Balcão\")" })).Itens);
        Assert.DoesNotContain(Ok(await admin.ObterTodosCaixasAsync()), c => c.Id == caixaId);
    }
}
