using System.Net.Http.Json;
using System.Text;
using System.Text.Json;
using ElleTra.Application.Features;
using ElleTra.Application.Features.CarteirasCobranca.Commands;
using ElleTra.Application.Features.CarteirasCobranca.Commands.ConfigWebhook;
using ElleTra.Application.Features.CarteirasCobranca.Commands.RemoveWebhook;
using ElleTra.Application.Features.CarteirasCobranca.Queries;
using ElleTra.Application.Features.Faturas.Commands;
using ElleTra.Application.Features.Faturas.Queries;
using ElleTra.Application.Features.Instalacoes.Commands;
using ElleTra.Application.Features.Relatorios.Queries;
using ElleTra.Application.Models.DTOs;
using ElleTra.Application.Models.Requests;
using ElleTra.Domain.Enums;
using ElleTra.Infra.Client.Managers.Bancos;
using ElleTra.Infra.Client.Managers.CarteirasCobranca;
using ElleTra.Infra.Client.Managers.Clientes;
using ElleTra.Infra.Client.Managers.Consorcios;
using ElleTra.Infra.Client.Managers.Contas;
using ElleTra.Infra.Client.Managers.Contratos;
using ElleTra.Infra.Client.Managers.DadosGeracaoDistribuida;
using ElleTra.Infra.Client.Managers.GruposClientes;
using ElleTra.Infra.Client.Managers.Instalacoes;
using ElleTra.Infra.Client.Managers.Localizacao;
using ElleTra.Infra.Client.Managers.Recebimentos;
using ElleTra.Infra.Client.Managers.Relatorios;
using ElleTra.Infra.Client.Managers.TiposInstalacao;
using ElleTra.Infra.Client.Managers.Titulos;
using ElleTra.Infra.Shared.Routes;
using ElleTra.Server.Context;
using Microsoft.Extensions.DependencyInjection;
using static ElleTra.Tests.Server.ServidorFixture<ElleTra.Tests.Server.FaturamentoTests>;

namespace ElleTra.Tests.Server;

/// <summary>
/// The server and the bank stand-in with what billing needs, saved through the register pages'
/// managers: a cash desk, a bank, the Sicoob wallet, a consórcio, an installation type and the
/// seeded capital's CEP.
/// </summary>
public sealed class FaturamentoFixture : IAsyncLifetime
{
    public const int NumeroClienteSicoob = 1234567;

    public ServidorFixture<FaturamentoTests> Servidor { get; } = new();
    public int CarteiraId { get; private set; }
    public int ContaId { get; private set; }
    public int ConsorcioId { get; private set; }
    public int TipoInstalacaoId { get; private set; }
    public BuscaCepDto Cep { get; private set; }
    private int bancoId;

    public T Admin<T>() => Servidor.Admin.GetRequiredService<T>();

    /// <summary>
    /// The order matters: the server starts first, and ContaId and bancoId must be saved before
    /// SalvarCarteiraAsync, which puts both into the wallet.
    /// </summary>
    public async Task InitializeAsync()
    {
        await Servidor.InitializeAsync();
        ContaId = Ok(await Admin<IContaManager>().SalvarAsync(new ContaDto { Descricao = "Caixa Cobrança", Tipo = TipoConta.CaixaLocal, Observacao = "" }));
        bancoId = Ok(await Admin<IBancoManager>().SaveAsync(new BancoDto { Nome = "Sicoob", Codigo = 756 }));
        // The default wallet. CadastrarAsync uses it when no other wallet is given.
        CarteiraId = await SalvarCarteiraAsync("Carteira Sicoob", NumeroClienteSicoob, padrao: true);
        ConsorcioId = Ok(await Admin<IConsorcioManager>().SalvarAsync(new ConsorcioDto { Nome = "Consórcio Solar", Cnpj = "11222333000181" }));
        var tipos = Admin<ITipoInstalacaoManager>();
        Ok(await tipos.SalvarAsync(new TipoInstalacaoDto { Descricao = "Bifásica", TipoLigacaoPadrao = TipoLigacaoPadrao.Bifasico, TensaoFase = 127 }));
        // Assert.Single requires this to be the only installation type in the database.
        TipoInstalacaoId = Assert.Single(Ok(await tipos.ObterTodosAsync())).Id;
        // The address fields of every client and installation in the tests come from this lookup.
        Cep = Ok(await Admin<ILocalizacaoManager>().BuscarCep("30000000"));
    }

    public Task DisposeAsync() => Servidor.DisposeAsync();

    /// <summary>A Sicoob boleto wallet with the fields that CarteiraCobrancaPage shows and demands for it.</summary>
    public async Task<int> SalvarCarteiraAsync(string nome, int numeroCliente, bool padrao = false) =>
        Ok(await Admin<ICarteiraCobrancaManager>().SaveAsync(new CarteiraCobrancaDto
        {
            Nome = nome, TipoCobranca = TipoCobranca.SicoobApiBoleto, EspecieTitulo = "DM", BancoId = bancoId, DestinoContaId = ContaId,
            NumeroClienteSicoob = numeroCliente, ContaCorrente = "12345", NomeEmpresa = "ElleTra Energia", InstrucoesBoleto1 = "Não receber após 30 dias", EFIChavePix = $"pix{numeroCliente}@elletra.local", PadraoSistema = padrao
        }));

    /// <summary>Changes rows that no screen reaches, in the server's own database context.</summary>
    public async Task NoBancoDeDadosAsync(Func<ElleTraContext, Task> alterar)
    {
        // Uses its own scope so the context is disposed afterwards. Changes made by the callback
        // are saved once it returns, so the callback only needs to edit tracked entities.
        using var escopo = Servidor.Servicos.CreateScope();
        var db = escopo.ServiceProvider.GetRequiredService<ElleTraContext>();
        await alterar(db);
        await db.SaveChangesAsync();
    }
}

/// <summary>
/// Billing end to end through the managers the billing screens call: wallet, invoices, títulos,
/// the bank stand-in, the sync, receipts and reports.
/// </summary>
public class FaturamentoTests(FaturamentoFixture f) : IClassFixture<FaturamentoFixture>
{
    private static readonly DateOnly Hoje = DateOnly.FromDateTime(DateTime.Today);
    /// <summary>
    /// Shared by all tests and raised with Interlocked. Each registration gets a distinct number.
    /// </summary>
    private static int sequencia;

    private record Cadastro(int ClienteId, string Cpf, string Instalacao, int ContratoId);

    private T Admin<T>() => f.Admin<T>();

    /// <summary>
    /// Builds a valid CPF: a nine-digit base, 100000000 + n (nine digits while n is below
    /// 900000000), followed by two check digits. Each check digit is computed mod 11 over
    /// descending weights.
    /// </summary>
    private static string Cpf(int n)
    {
        var cpf = (100000000 + n).ToString();
        foreach (var peso in new[] { 10, 11 })
        {
            // The weights run from peso down to 2 across the current digits. For n = 1 the first
            // pass gives 1·10 + 1·2 = 12, and 12 % 11 = 1, which gives digit 0. The second pass
            // gives 1·11 + 1·3 = 14, remainder 3, digit 8. The result is 10000000108.
            var resto = cpf.Select((c, i) => (c - '0') * (peso - i)).Sum() % 11;
            // A remainder below 2 gives check digit 0; otherwise the digit is 11 minus the
            // remainder. Adding the int to the string appends that one digit.
            cpf += resto < 2 ? 0 : 11 - resto;
        }
        return cpf;
    }

    /// <summary>A client (unless given), a consumer installation and its active contract on the wallet, as their pages save them.</summary>
    private async Task<Cadastro> CadastrarAsync(int? grupoId = null, int? clienteId = null, bool comContrato = true, int? carteiraId = null)
    {
        var n = Interlocked.Increment(ref sequencia);
        // When an existing client is passed, no CPF is made, and the Cadastro carries a null Cpf.
        var cpf = clienteId == null ? Cpf(n) : null;
        clienteId ??= Ok(await Admin<IClienteManager>().SaveAsync(new ClienteDto
        {
            Nome = $"Cliente {n}", CpfCnpj = cpf, TelefoneCelular = "31987654321", EndLogradouro = "Rua das Flores", EndNumero = "10",
            EndBairro = "Centro", EndCep = f.Cep.NumeroCep, CepId = f.Cep.Id, MunicipioId = f.Cep.MunicipioId, UfId = f.Cep.UfId, GrupoClienteId = grupoId
        }));
        // "70" followed by n padded to eight digits. For n = 1 this is 7000000001. The number is
        // unique per call, so title searches by installation stay unambiguous.
        var instalacao = $"70{n:D8}";
        var instalacaoId = Ok(await Admin<IInstalacaoManager>().SalvarAsync(new InstalacaoDto
        {
            NumeroInstalacao = instalacao, ClienteId = clienteId.Value, TipoInstalacaoId = f.TipoInstalacaoId, Consumidora = true,
            EndLogradouro = "Rua das Flores", EndNumero = "10", EndBairro = "Centro", EndCep = f.Cep.NumeroCep, MunicipioId = f.Cep.MunicipioId
        }));
        // Without a contract, ContratoId is 0.
        var contratoId = !comContrato ? 0 : Ok(await Admin<IContratoManager>().SalvarAsync(new ContratoDto
        {
            ClienteId = clienteId.Value, InstalacaoId = instalacaoId, CarteiraCobrancaId = carteiraId ?? f.CarteiraId, ConsorcioId = f.ConsorcioId,
            DataInicio = Hoje, ValorKwh = 0.80m, ValorKwhConcessionaria = 0.95m, Desconto = 15
        }));
        return new(clienteId.Value, cpf, instalacao, contratoId);
    }

    /// <summary>
    /// With the contract's 0.80 per kWh and 15 % discount, the 250 kWh injected comes to 200 × 0.85
    /// = 170.00.
    /// </summary>
    private static ItemPropectoCobrancaDto Item(string instalacao) =>
        new() { NumeroInstalacao = instalacao, Consumo = 300, Injetado = 250, CriacaoLocal = true, Modo = ModoDadoGeracao.Manual };

    /// <summary>
    /// As EmitirFaturaInstalacaoDialog: the client's installation, its contract by installation
    /// number, then a prospect of one item with the consumption typed in.
    /// </summary>
    private async Task<TituloDto> EmitirAsync(Cadastro c, DateOnly? vencimento = null)
    {
        // Finds the installation among the client's own installations. This matters for a client
        // with more than one installation.
        var instalacao = Assert.Single(Ok(await Admin<IClienteManager>().GetInstalacoesPorClienteId(c.ClienteId)), i => i.NumeroInstalacao == c.Instalacao);
        // The wallet for the prospect comes from this contract rather than from the fixture. A
        // Cadastro made on another wallet is therefore billed there.
        var contrato = Ok(await Admin<IContratoManager>().ObterContratoInstalacaoQuery(instalacao.NumeroInstalacao)).Contrato;
        Assert.Equal(EstadoContrato.Ativo, contrato.Status);
        var retorno = Ok(await Admin<ITituloManager>().GerarFaturamentoPorProspectoAsync(new ProspectoCobrancaDto
        {
            AnoRef = Hoje.Year, MesRef = Hoje.Month, Vencimento = vencimento ?? Hoje.AddDays(7), CarteiraCobrancaId = contrato.CarteiraCobrancaId,
            DadosFaturar = [Item(instalacao.NumeroInstalacao)]
        }));
        // Returns normally even when an item is refused, so an empty problem list must be checked
        // here.
        Assert.Empty(retorno.Problemas);
        // Reads the título back by installation. Calling this twice for one Cadastro would fail
        // the single-title assertion.
        return await TituloAsync(c.Instalacao);
    }

    /// <summary>
    /// Only the first 20 matches are returned.
    /// </summary>
    private async Task<List<TituloDto>> TitulosAsync(string busca) =>
        [.. Ok(await Admin<ITituloManager>().ObterPaginadosAsync(new BasePagedQuery { Busca = busca, Skip = 0, Take = 20 })).Itens];

    private async Task<TituloDto> TituloAsync(string instalacao) =>
        Assert.Single(await TitulosAsync($"Contrato.Instalacao.NumeroInstalacao == \"{instalacao}\""));

    /// <summary>
    /// Removes any trailing slash from the configured base URL, so exactly one slash joins it to
    /// the path.
    /// </summary>
    private string Sicoob(string caminho) => f.Servidor.Configuracao["Bancos:SicoobUrl"].TrimEnd('/') + "/" + caminho;

    [Fact]
    public async Task Carteira_Sicoob_com_logo_certificado_e_webhook()
    {
        var carteiras = Admin<ICarteiraCobrancaManager>();
        // A new wallet with its own client number, so the default wallet is left unchanged.
        var id = await f.SalvarCarteiraAsync("Carteira Pix", 7654321);
        Assert.Contains(Ok(await carteiras.ObterTodasAsync()), c => c.Id == id);
        Assert.Null(Ok(await carteiras.GetAddEditModelByIdAsync(id)).LogoEnderecoBoletoId);

        // CarteiraCobrancaPage reloads the wallet after each upload.
        Ok(await carteiras.EditLogoBoleto(new EditLogoBoletoCommand { CatCobId = id, Nome = "logo.png", Bytes = [137, 80, 78, 71] }));
        Assert.NotNull(Ok(await carteiras.GetAddEditModelByIdAsync(id)).LogoEnderecoBoletoId);
        Ok(await carteiras.EditCertificadoEfi(new AddEditCertificadoEfiCommand { CatCobId = id, Nome = "certificado.pfx", Bytes = [1, 2, 3] }));
        var carteira = Ok(await carteiras.GetAddEditModelByIdAsync(id));
        Assert.Equal("certificado.pfx", carteira.ArquivoCertificadoNome);

        // ConfigurarWebhookDialog, then WebhooksDialog lists and removes it.
        Ok(await carteiras.AdicionarWebhookAsync(new ConfigWebhookCommand { CarteiraCobrancaId = id, Chave = carteira.EFIChavePix, WebhookURL = "http://localhost/" + WebhooksRoutes.PixWebhook }));
        Assert.True(Ok(await carteiras.GetAddEditModelByIdAsync(id)).WebhookConfigurado);
        var webhook = Assert.Single(Ok(await carteiras.GetWebhooksAsync(new GetWebhooksQuery { CarteiraCobrancaId = id })).webhooks, w => w.chave == carteira.EFIChavePix);
        Assert.Equal("http://localhost/" + WebhooksRoutes.PixWebhook, webhook.webhookUrl);
        Ok(await carteiras.RemoveWebhookAsync(new RemoveWebhookCommand { CarteiraCobrancaId = id, Chave = webhook.chave }));
        Assert.DoesNotContain(Ok(await carteiras.GetWebhooksAsync(new GetWebhooksQuery { CarteiraCobrancaId = id })).webhooks, w => w.chave == carteira.EFIChavePix);
        Assert.False(Ok(await carteiras.GetAddEditModelByIdAsync(id)).WebhookConfigurado);

        // Deleting a wallet is refused with this message, so the wallet stays.
        Recusado(await carteiras.ExcluirAsync(id), "Recurso estará disponível em breve...");
    }

    [Fact]
    public async Task Fatura_de_uma_instalacao_registrada_no_banco()
    {
        var titulo = await EmitirAsync(await CadastrarAsync());

        Assert.Equal(EstadoTitulo.EmAberto, titulo.Estado);
        Assert.NotNull(titulo.NossoNumero);
        // A boleto barcode has 44 digits; the typed line is 47.
        Assert.Matches("^[0-9]{44}$", titulo.CodigoBarras);
        Assert.Matches("^[0-9]{47}$", titulo.LinhaDigitavel);
        // 250 kWh injected at 0.80, less the contract's 15 %.
        Assert.Equal((170.00m, 300m, 250m, Hoje.AddDays(7)), (titulo.ValorTitulo, titulo.Consumo, titulo.Compensado, titulo.DataVencimento));
    }

    [Fact]
    public async Task Faturamento_por_grupo_de_clientes()
    {
        var grupos = Admin<IGrupoClienteManager>();
        Ok(await grupos.SalvarAsync(new GrupoClienteDto { Nome = "Grupo Faturamento" }));
        var grupoId = Assert.Single(Ok(await grupos.ObterTodosAsync()), g => g.Nome == "Grupo Faturamento").Id;
        // Both registrations land in the new group. The prospect below must contain exactly their
        // two installations.
        Cadastro[] cadastros = [await CadastrarAsync(grupoId), await CadastrarAsync(grupoId)];
        foreach (var c in cadastros)
        {
            // The monthly generation data that the group prospect reads. Here it is 400 consumed
            // and 350 compensated, instead of the 300/250 used by Item.
            Ok(await Admin<IDadosGeracaoDistribuidaManager>().SavarDadoGD(new DadoGeracaoDistribuidaDto
            {
                Instalacao = c.Instalacao, Modalidade = "Autoconsumo remoto", PostoHorario = "Único", PeriodoAno = (short)Hoje.Year,
                PeriodoMes = (short)Hoje.Month, Consumo = 400, Compensacao = 350, ModoDadoGeracao = ModoDadoGeracao.Manual
            }));
        }

        // GerarFaturasDialog: the wallet, the group searched by name, the prospect, its due date,
        // then the items without problems.
        Assert.Contains(Ok(await Admin<ICarteiraCobrancaManager>().ObterTodasAsync()), c => c.Id == f.CarteiraId);
        var grupo = Assert.Single(Ok(await grupos.ObterPaginadosAsync(new BasePagedQuery
        {
            Busca = "Nome.Contains(\"Faturamento\")", Skip = 0, Take = 10
        })).Itens);
        var prospecto = Ok(await Admin<IInstalacaoManager>().ObterProspectoFaturasAsync(new ObterProspectoFaturamentoQuery
        {
            TipoProspeccao = TipoProspeccao.Grupo, Id = grupo.Id, CarteiraCobrancaId = f.CarteiraId, Ano = Hoje.Year, Mes = Hoje.Month
        }));
        // Both sides are sorted, so the comparison ignores the order of the prospect's items.
        Assert.Equal(cadastros.Select(c => c.Instalacao).Order(), prospecto.DadosFaturar.Select(i => i.NumeroInstalacao).Order());
        Assert.All(prospecto.DadosFaturar, i => Assert.Equal((400m, 350m), (i.Consumo, i.Injetado)));
        prospecto.Vencimento = Hoje.AddDays(7);

        var retorno = Ok(await Admin<ITituloManager>().GerarFaturamentoPorProspectoAsync(new ProspectoCobrancaDto
        {
            AnoRef = prospecto.AnoRef, MesRef = prospecto.MesRef, CarteiraCobrancaId = prospecto.CarteiraCobrancaId,
            Vencimento = prospecto.Vencimento, DadosFaturar = prospecto.DadosFaturar.Where(x => x.Problemas.Count == 0).ToList()
        }));
        Assert.Empty(retorno.Problemas);
        var titulos = await TitulosAsync($"Cliente.GrupoClienteId == {grupo.Id}");
        Assert.Equal(2, titulos.Count);
        // 350 kWh × 0.80 = 280, less 15 %, gives 238.00 per título.
        Assert.All(titulos, t => Assert.Equal((EstadoTitulo.EmAberto, 238.00m, Hoje.AddDays(7)), (t.Estado, t.ValorTitulo, t.DataVencimento)));
    }

    [Fact]
    public async Task Titulos_filtrados_por_instalacao_e_estado()
    {
        var c = await CadastrarAsync();
        var titulo = await EmitirAsync(c);

        // ListagemTitulosPage: the installation column's filter and the Estado column's "in".
        var porInstalacao = $"Contrato.Instalacao.NumeroInstalacao.Contains(\"{c.Instalacao}\")";
        // The Estado filter uses the enum's integer values inside the expression's "in" list.
        Assert.Equal(titulo.Id, Assert.Single(await TitulosAsync($"{porInstalacao} && Estado in ({(int)EstadoTitulo.EmAberto})")).Id);
        Assert.Empty(await TitulosAsync($"{porInstalacao} && Estado in ({(int)EstadoTitulo.Liquidado}, {(int)EstadoTitulo.Baixado})"));
    }

    [Fact]
    public async Task Imprimir_nao_impressos_e_selecionados_depois_marcar_impressos()
    {
        var c = await CadastrarAsync();
        var titulo = await EmitirAsync(c);
        var titulos = Admin<ITituloManager>();
        Assert.False(titulo.Impresso);

        // ListagemTitulosPage: "Todos não impressos", then "Selecionados", which it marks printed.
        Assert.Contains(Ok(await titulos.ImprimirTitulosNaoImpressosAsync()), t => t.Id == titulo.Id);
        // Printing the selection returns one entry for the chosen título, with its barcode,
        // installation and total.
        var impressao = Assert.Single(Ok(await titulos.ImprimirTitulosAsync([titulo.Id])));
        Assert.Equal((titulo.CodigoBarras, c.Instalacao, 170.00m), (impressao.CodigoBarras, impressao.NumInstalacao, impressao.ValorTotal));
        Ok(await titulos.MarcarFaturasComoImpressasAsync([titulo.Id]));

        Assert.True((await TituloAsync(c.Instalacao)).Impresso);
        // Once marked printed, the título leaves the "not printed" list.
        Assert.DoesNotContain(Ok(await titulos.ImprimirTitulosNaoImpressosAsync()), t => t.Id == titulo.Id);
    }

    [Fact]
    public async Task Reenviar_titulo_nao_registrado()
    {
        var c = await CadastrarAsync();
        var titulo = await EmitirAsync(c);
        // A título whose registration was never recorded: the state in which the page offers "Reenviar".
        await f.NoBancoDeDadosAsync(async db =>
        {
            // Puts the título back to Criado and clears everything that registration fills in.
            var t = await db.Titulos.FindAsync(titulo.Id);
            (t.Estado, t.NossoNumero, t.CodigoBarras, t.LinhaDigitavel) = (EstadoTitulo.Criado, null, null, null);
        });

        // Registers the título with the bank again.
        Ok(await Admin<ITituloManager>().EnviarTituloAsync(titulo.Id));

        var reenviado = await TituloAsync(c.Instalacao);
        Assert.Equal(EstadoTitulo.EmAberto, reenviado.Estado);
        Assert.True(reenviado.NossoNumero > titulo.NossoNumero);
        Assert.Matches("^[0-9]{44}$", reenviado.CodigoBarras);
    }

    [Fact]
    public async Task Baixar_titulo()
    {
        var titulo = await EmitirAsync(await CadastrarAsync());

        Ok(await Admin<ITituloManager>().BaixarTituloAsync(titulo.Id));

        // The write-off is checked at the bank, through the slip's status there.
        Assert.Equal("Baixado", Ok(await Admin<ITituloManager>().ConsultarBoletoSicoobAsync(titulo.NossoNumero.Value)).SituacaoBoleto);
    }

    [Fact]
    public async Task Alterar_vencimento()
    {
        var c = await CadastrarAsync();
        var titulo = await EmitirAsync(c);
        // AlterarVencimentoFaturaDialog starts at the day after the current due date.
        var novo = titulo.DataVencimento.Value.AddDays(1);

        Ok(await Admin<ITituloManager>().AlterarVencimentoAsync(new AlterarVencimentoCommand(titulo.Id, novo)));

        Assert.Equal(novo, (await TituloAsync(c.Instalacao)).DataVencimento);
        // The new due date must reach both the local título and the slip at the bank.
        Assert.Equal(novo, Ok(await Admin<ITituloManager>().ConsultarBoletoSicoobAsync(titulo.NossoNumero.Value)).DataVencimento);
    }

    [Fact]
    public async Task Consultar_no_Sicoob()
    {
        var titulo = await EmitirAsync(await CadastrarAsync());

        var boleto = Ok(await Admin<ITituloManager>().ConsultarBoletoSicoobAsync(titulo.NossoNumero.Value));

        // The bank reports the slip as "Em Aberto", with the same typed line and amount as the
        // local título.
        Assert.Equal((titulo.NossoNumero, "Em Aberto", titulo.LinhaDigitavel, titulo.ValorTitulo), (boleto.NossoNumero, boleto.SituacaoBoleto, boleto.LinhaDigitavel, boleto.Valor));
    }

    [Fact]
    public async Task Importar_boletos_do_pagador()
    {
        var c = await CadastrarAsync();
        // A slip issued to this payer outside the system, straight at the bank.
        using var http = new HttpClient();
        var resposta = await http.PostAsJsonAsync(Sicoob("boletos"), new
        {
            numeroCliente = FaturamentoFixture.NumeroClienteSicoob, dataVencimento = Hoje.AddDays(10), valor = 99.90m, pagador = new { numeroCpfCnpj = c.Cpf, nome = "Pagador" }
        });
        resposta.EnsureSuccessStatusCode();
        var nossoNumero = (await resposta.Content.ReadFromJsonAsync<JsonElement>()).GetProperty("resultado").GetProperty("nossoNumero").GetInt32();
        // Paid before the import: the slip comes in open, so the next sync turns the payment into a receipt.
        (await http.PostAsync(Sicoob($"boletos/{nossoNumero}/pagar?numeroCliente={FaturamentoFixture.NumeroClienteSicoob}"), null)).EnsureSuccessStatusCode();

        // ClientePage.ConsultarBoletos: first a look, then the import (twice adds nothing more).
        var titulos = Admin<ITituloManager>();
        var consulta = new BoletosPagadorQuery { CpfCnpj = c.Cpf, ContratoId = c.ContratoId };
        Assert.Equal(nossoNumero, Assert.Single(Ok(await titulos.ConsultarBoletosPagadorAsync(consulta))).NossoNumero);
        Assert.Empty(await TitulosAsync($"NossoNumero == {nossoNumero}"));
        consulta.Importar = true;
        Ok(await titulos.ConsultarBoletosPagadorAsync(consulta));
        Ok(await titulos.ConsultarBoletosPagadorAsync(consulta));

        // The import runs twice but stores one título, tied to the contract given in the query.
        var importado = Assert.Single(await TitulosAsync($"NossoNumero == {nossoNumero}"));
        Assert.Equal((c.ContratoId, c.ClienteId, 99.90m, EstadoTitulo.EmAberto), (importado.ContratoId, importado.ClienteId, importado.ValorTitulo, importado.Estado));
        // An imported slip has no consumption, and it still prints.
        Assert.Equal(99.90m, Assert.Single(Ok(await titulos.ImprimirTitulosAsync([importado.Id]))).ValorTotal);
    }

    [Fact]
    public async Task Atribuir_titulo_a_outro_contrato_do_cliente()
    {
        var c = await CadastrarAsync();
        var titulo = await EmitirAsync(c);
        // A second installation and contract for the same client, on the default wallet.
        var outro = await CadastrarAsync(clienteId: c.ClienteId);

        // AtribuirContratoDialog: the contract picked and the period (today's month).
        Ok(await Admin<ITituloManager>().AtribuirContrato(new AtribuirContratoCommand { TituloId = titulo.Id, ContratoId = outro.ContratoId, PeriodoAno = Hoje.Year, PeriodoMes = Hoje.Month }));

        // The título now appears under the other installation's contract, and no longer under the
        // first.
        Assert.Equal(titulo.Id, (await TituloAsync(outro.Instalacao)).Id);
        Assert.Empty(await TitulosAsync($"Contrato.Instalacao.NumeroInstalacao == \"{c.Instalacao}\""));
    }

    [Fact]
    public async Task Pago_no_banco_vira_recebimento_na_sincronizacao()
    {
        // Two new wallets, each with its first slip: the sync of one leaves the other's título alone.
        int[] carteiras = [await f.SalvarCarteiraAsync("Carteira Paga", 2000001), await f.SalvarCarteiraAsync("Carteira em Aberto", 2000002)];
        var c = await CadastrarAsync(carteiraId: carteiras[0]);
        var outro = await CadastrarAsync(carteiraId: carteiras[1]);
        var titulo = await EmitirAsync(c);
        await EmitirAsync(outro);
        using (var http = new HttpClient())
        {
            (await http.PostAsync(Sicoob($"boletos/{titulo.NossoNumero}/pagar?numeroCliente=2000001"), null)).EnsureSuccessStatusCode();
        }

        // The sync is sent straight to the server as a command, once per wallet.
        foreach (var carteiraId in carteiras)
            Ok(await f.Servidor.EnviarAsync(new SincronizarTitulosCommand { CarteiraId = carteiraId }));

        Assert.Equal(EstadoTitulo.Liquidado, (await TituloAsync(c.Instalacao)).Estado);
        Assert.Equal(EstadoTitulo.EmAberto, (await TituloAsync(outro.Instalacao)).Estado);
        // ListagemRecebimentosPage, and the wallet's destination cash desk credited.
        var recebimento = Assert.Single(Ok(await Admin<IRecebimentoManager>().ObterPaginadosAsync(new BasePagedQuery
        {
            Busca = $"Descricao == \"Recebimento do título {titulo.NossoNumero}\"", Skip = 0, Take = 20
        })).Itens);
        Assert.Equal((titulo.ValorTitulo, SituacaoRecebimento.Liquidada, ModoPagamento.Boleto, c.ClienteId, f.ContaId),
            (recebimento.Valor, recebimento.Situacao, recebimento.ModoPagamento, recebimento.ClienteId.Value, recebimento.CaixaDestinoId.Value));
        // The sync is only run in this test, so the fixture desk's balance must equal this one
        // título's value.
        Assert.Equal(titulo.ValorTitulo, Ok(await Admin<IContaManager>().ObterAsync(f.ContaId)).Saldo);
    }

    [Fact]
    public async Task Relatorio_de_recebimentos_em_pdf()
    {
        // RelatorioRecebimentoDialog: a period, the cash desks, origins, situations and payment modes picked.
        var caixas = Ok(await Admin<IContaManager>().ObterTodosCaixasAsync());

        var pdf = Ok(await Admin<IRecebimentoManager>().GerarRelatorioRecebimentosAsync(new RelatorioRecebimentosRequest(
            Hoje.AddDays(-30), Hoje, [OrigemRecebimento.EnergiaInjetada], caixas, [SituacaoRecebimento.Liquidada], [ModoPagamento.Boleto])));

        // A PDF file starts with the bytes "%PDF".
        Assert.Equal("%PDF", Encoding.ASCII.GetString(pdf, 0, 4));
    }

    [Fact]
    public async Task Relatorio_de_inadimplentes()
    {
        var c = await CadastrarAsync();
        var titulo = await EmitirAsync(c);

        var relatorio = Ok(await Admin<IRelatorioManager>().GerarRelatorioInadimplentesAsync(new RelatorioInadimplentesQuery
        {
            DataInicio = Hoje, DataFim = Hoje.AddDays(30), IncluirCpfCnpj = true, IncluirInstalacao = true, IncluirTel = true
        }));

        // Each row is an array of columns. Column 4 holds the installation number and column 0
        // holds the due date. The título, due in seven days, falls inside the 30-day window.
        var linha = Assert.Single(relatorio.Linhas, l => l[4] == c.Instalacao);
        Assert.Equal(titulo.DataVencimento.Value.ToString("dd/MM/yyyy"), linha[0]);
        // The filters echo only the two dates, formatted dd/MM/yyyy.
        Assert.Equal(new[] { $"Data Início: {Hoje:dd/MM/yyyy}", $"Data Fim: {Hoje.AddDays(30):dd/MM/yyyy}" }, relatorio.Filtros);
    }

    [Fact]
    public async Task Fatura_com_vencimento_passado_e_rejeitada_e_nao_pode_ser_baixada()
    {
        // Issued with yesterday as its due date. The bank refuses it, so it is rejected with no
        // nosso número.
        var titulo = await EmitirAsync(await CadastrarAsync(), Hoje.AddDays(-1));

        Assert.Equal(EstadoTitulo.Rejeitado, titulo.Estado);
        Assert.Null(titulo.NossoNumero);
        Assert.Equal("A data de vencimento não pode ser anterior à data atual.", titulo.MotivoOcorrenciaTexto);
        // Only a título that is Em Aberto can be written off, and a rejected one is not.
        Recusado(await Admin<ITituloManager>().BaixarTituloAsync(titulo.Id), "Só é possível dar baixa em uma fatura que esteja com estado 'Em Aberto'");
    }

    [Fact]
    public async Task Vencimento_alterado_para_o_passado_e_recusado()
    {
        var c = await CadastrarAsync();
        var titulo = await EmitirAsync(c);

        Recusado(await Admin<ITituloManager>().AlterarVencimentoAsync(new AlterarVencimentoCommand(titulo.Id, Hoje.AddDays(-1))),
            "A nova data de vencimento não pode ser anterior à data atual.");

        // After the refusal, the stored due date is unchanged.
        Assert.Equal(titulo.DataVencimento, (await TituloAsync(c.Instalacao)).DataVencimento);
    }

    [Fact]
    public async Task Instalacao_sem_contrato_ativo()
    {
        var c = await CadastrarAsync(comContrato: false);

        // EmitirFaturaInstalacaoDialog stops at the contract; the billing itself refuses the item.
        Recusado(await Admin<IContratoManager>().ObterContratoInstalacaoQuery(c.Instalacao), "Contrato não encontrado");
        var retorno = Ok(await Admin<ITituloManager>().GerarFaturamentoPorProspectoAsync(new ProspectoCobrancaDto
        {
            AnoRef = Hoje.Year, MesRef = Hoje.Month, Vencimento = Hoje.AddDays(7), CarteiraCobrancaId = f.CarteiraId, DadosFaturar = [Item(c.Instalacao)]
        }));

        // The refusal arrives as a problem inside a successful reply, and no título is created for
        // the client.
        Assert.Equal([$"Instalação {c.Instalacao} sem contrato ativo."], retorno.Problemas);
        Assert.Empty(await TitulosAsync($"ClienteId == {c.ClienteId}"));
    }

    [Fact]
    public async Task Importar_dados_GD_por_modalidade_mantendo_a_maior_compensacao()
    {
        var dados = Admin<IDadosGeracaoDistribuidaManager>();
        var c = await CadastrarAsync(comContrato: false);
        // Builds rows for the registered installation, all for period 2026/3. Rows default to the
        // file-import mode.
        DadoGeracaoDistribuidaDto Dado(string modalidade, decimal compensacao, ModoDadoGeracao modo = ModoDadoGeracao.ImportadoAqruivoGD) =>
            new() { Instalacao = c.Instalacao, Modalidade = modalidade, PeriodoAno = 2026, PeriodoMes = 3, Compensacao = compensacao, ModoDadoGeracao = modo };
        // A manual row is saved first. The import below then meets an existing Autoconsumo row.
        Ok(await dados.SavarDadoGD(Dado("Autoconsumo", 100, ModoDadoGeracao.Manual)));

        // ImportacaoArquivoCemigPage sends every row of its files at once; InstalacaoPage then lists the installation's rows.
        Assert.Equal(2, Ok(await dados.ImportarDadosGDCemig([Dado("Autoconsumo", 150), Dado("Geração compartilhada", 80)])));
        var gravados = Ok(await dados.DadosGeracaoPaginadosAsync(new BasePagedQuery { Busca = $"Instalacao == \"{c.Instalacao}\"" })).Itens;
        Assert.Equal([("Autoconsumo", 150m), ("Geração compartilhada", 80m)], gravados.Select(d => (d.Modalidade, d.Compensacao)).Order());

        // Once a modality and period came from a file, a manual save for it is refused.
        Recusado(await dados.SavarDadoGD(Dado("Geração compartilhada", 90, ModoDadoGeracao.Manual)), "Dado já importado por arquivo GD");
    }
}
