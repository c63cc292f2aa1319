/*
 * Exercises each register through the client manager its page uses, with an administrator session
 * from one shared ServidorFixture: save, find with a filter expression, read back, edit, delete
 * and confirm it is gone. Helpers create the clients, installation types and installations that
 * later records need, and Contem builds the filter text the lists accept. Other cases check
 * duplicate refusals, deletions blocked by linked users or active contracts, digits-only
 * normalization, a plant's quota and remaining generation, location lookups and required-field
 * messages.
 */
using ElleTra.Application.Features;
using ElleTra.Application.Features.Bancos.Commands;
using ElleTra.Application.Features.Bancos.Queries;
using ElleTra.Application.Features.Clientes.Queries.GetClientesPaginados;
using ElleTra.Application.Features.Instalacoes.Commands;
using ElleTra.Application.Features.TiposInstalacao.Queries;
using ElleTra.Application.Models.DTOs;
using ElleTra.Domain.Enums;
using ElleTra.Infra.Client.Managers.Bancos;
using ElleTra.Infra.Client.Managers.CarteirasCobranca;
using ElleTra.Infra.Client.Managers.Clientes;
using ElleTra.Infra.Client.Managers.Consorcios;
using ElleTra.Infra.Client.Managers.Contas;
using ElleTra.Infra.Client.Managers.Contratos;
using ElleTra.Infra.Client.Managers.DadosGeracaoDistribuida;
using ElleTra.Infra.Client.Managers.GruposClientes;
using ElleTra.Infra.Client.Managers.GruposUsuarios;
using ElleTra.Infra.Client.Managers.Instalacoes;
using ElleTra.Infra.Client.Managers.Localizacao;
using ElleTra.Infra.Client.Managers.TiposInstalacao;
using ElleTra.Infra.Client.Managers.Usuarios;
using Microsoft.Extensions.DependencyInjection;
using static ElleTra.Tests.Server.ServidorFixture<ElleTra.Tests.Server.CadastrosTests>;

namespace ElleTra.Tests.Server;

/// <summary>
/// Each register screen's job through the manager the page calls: list with the page's filter,
/// save, read back, edit, delete (and no longer listed).
/// </summary>
public class CadastrosTests(ServidorFixture<CadastrosTests> servidor) : IClassFixture<ServidorFixture<CadastrosTests>>
{
    /// <summary>
    /// Resolves from the fixture's administrator session, so every call made through it has that
    /// session's permissions.
    /// </summary>
    private T Admin<T>() => servidor.Admin.GetRequiredService<T>();

    /// <summary>
    /// Builds the filter text the paged queries take, e.g. Contem("Nome", "Cooperativo") gives
    /// Nome.Contains("Cooperativo"); the value goes between the quotes as given.
    /// </summary>
    private static string Contem(string campo, string valor) => $"{campo}.Contains(\"{valor}\")";

    /// <summary>
    /// Saves a client with only a name, which the administrator session is allowed to do, and
    /// returns the new id.
    /// </summary>
    private async Task<int> NovoClienteAsync(string nome) => Ok(await Admin<IClienteManager>().SaveAsync(new ClienteDto { Nome = nome }));

    /// <summary>
    /// SalvarAsync's result is not used here; the id is found by listing with the description, so
    /// Assert.Single requires that no other type saved in the shared fixture matches it.
    /// </summary>
    private async Task<int> NovoTipoInstalacaoAsync(string descricao)
    {
        var tipos = Admin<ITipoInstalacaoManager>();
        Ok(await tipos.SalvarAsync(new TipoInstalacaoDto { Descricao = descricao, TipoLigacaoPadrao = TipoLigacaoPadrao.Bifasico, TensaoFase = 127 }));
        return Assert.Single(Ok(await tipos.TiposInstalacaoPaginadasAsync(new TiposInstalacaoPaginadosQuery { Busca = Contem("Descricao", descricao) })).Itens).Id;
    }

    /// <summary>
    /// Consumidora is the opposite of Geradora, the CEP is fixed, and consumption or offered
    /// generation stay null unless given.
    /// </summary>
    private async Task<int> NovaInstalacaoAsync(string numero, int clienteId, int tipoId, bool geradora = false, int? consumo = null, int? geracao = null) =>
        Ok(await Admin<IInstalacaoManager>().SalvarAsync(new InstalacaoDto
        {
            NumeroInstalacao = numero, ClienteId = clienteId, TipoInstalacaoId = tipoId, EndCep = "30140071",
            Geradora = geradora, Consumidora = !geradora, MediaConsumo = consumo, GeracaoOferecia = geracao
        }));

    [Fact]
    public async Task Banco_com_logo()
    {
        var bancos = Admin<IBancoManager>();
        // Code 756 and the site are saved first, so the edit below can show that changing Site
        // leaves Codigo intact.
        var id = Ok(await bancos.SaveAsync(new BancoDto { Nome = "Banco Cooperativo", Codigo = 756, Site = "banco.local" }));
        var banco = Assert.Single(Ok(await bancos.PaginadosAsync(new BancosPaginadosQuery { Busca = Contem("Nome", "Cooperativo") })).Itens);
        Assert.Equal(id, banco.Id);

        banco.Site = "cooperativo.local";
        Assert.Equal(id, Ok(await bancos.SaveAsync(banco)));
        // The logo goes through its own command; reading back afterwards shows the edit survived
        // and a logo id was assigned.
        Ok(await bancos.DefinirLogoAsync(new DefinirLogoBancoCommand { BancoId = id, Nome = "logo.png", Bytes = [1, 2, 3] }));
        banco = Ok(await bancos.GetByIdAsync(id));
        Assert.Equal(("cooperativo.local", 756), (banco.Site, banco.Codigo));
        Assert.NotNull(banco.LogoBancoId);

        // After deletion the bank must be gone from both the filtered page and the unfiltered full
        // list.
        Ok(await bancos.DeleteAsync(id));
        Assert.Empty(Ok(await bancos.PaginadosAsync(new BancosPaginadosQuery { Busca = Contem("Nome", "Cooperativo") })).Itens);
        Assert.DoesNotContain(Ok(await bancos.GetAllAsync()), b => b.Id == id);
    }

    [Fact]
    public async Task Cliente()
    {
        var clientes = Admin<IClienteManager>();
        // CPF, CEP and phone go in punctuated and the read-back expects digits only, e.g. "(31)
        // 98765-4321" comes back as "31987654321".
        var id = Ok(await clientes.SaveAsync(new ClienteDto { Nome = "Maria Aparecida", CpfCnpj = "529.982.247-25", Email = "maria@teste.local", EndCep = "30140-071", TelefoneCelular = "(31) 98765-4321" }));
        Assert.Equal(id, Assert.Single(Ok(await clientes.GetClientesPaginadosAsync(new GetClientesPaginadosQuery { Busca = Contem("Nome", "Aparecida") })).Itens).Id);

        var cliente = Ok(await clientes.ObterAsync(id));
        Assert.Equal(("52998224725", "30140071", "31987654321"), (cliente.CpfCnpj, cliente.EndCep, cliente.TelefoneCelular));
        cliente.Nome = "Maria Aparecida Souza";
        Ok(await clientes.SaveAsync(cliente));
        Assert.Equal("Maria Aparecida Souza", Ok(await clientes.ObterAsync(id)).Nome);
        // The duplicate uses the bare digits, the stored form, and is refused while the original
        // still exists.
        Recusado(await clientes.SaveAsync(new ClienteDto { Nome = "Outra", CpfCnpj = "52998224725" }),
            "Já existe um cliente cadastrado com esse CPF/CNPJ. Busque por ele, altere ou exclua o mesmo;");

        Ok(await clientes.ExcluirAsync(id));
        Assert.Empty(Ok(await clientes.GetClientesPaginadosAsync(new GetClientesPaginadosQuery { Busca = Contem("Nome", "Aparecida") })).Itens);
    }

    [Fact]
    public async Task Consorcio()
    {
        var consorcios = Admin<IConsorcioManager>();
        // The CNPJ is saved as bare digits and must come back unchanged in the paged row.
        var id = Ok(await consorcios.SalvarAsync(new ConsorcioDto { Nome = "Consórcio Solar Norte", Cnpj = "11222333000181" }));
        var consorcio = Assert.Single(Ok(await consorcios.ObterPaginadosAsync(new BasePagedQuery { Busca = Contem("Nome", "Solar Norte") })).Itens);
        Assert.Equal((id, "11222333000181"), (consorcio.Id, consorcio.Cnpj));

        consorcio.NomeRepresentante = "João";
        Ok(await consorcios.SalvarAsync(consorcio));
        Assert.Equal("João", Assert.Single(Ok(await consorcios.ObterTodosAsync()), c => c.Id == id).NomeRepresentante);
        // Same name with a one-digit CNPJ: the refusal expected is the duplicate-name message.
        Recusado(await consorcios.SalvarAsync(new ConsorcioDto { Nome = "Consórcio Solar Norte", Cnpj = "1" }), "Já existe um consórcio cadastrado com esse nome");

        Ok(await consorcios.ExcluirAsync(id));
        Assert.Empty(Ok(await consorcios.ObterPaginadosAsync(new BasePagedQuery { Busca = Contem("Nome", "Solar Norte") })).Itens);
    }

    [Fact]
    public async Task Conta_bancaria()
    {
        var contas = Admin<IContaManager>();
        var id = Ok(await contas.SalvarAsync(new ContaDto { Descricao = "Conta Movimento", Tipo = TipoConta.Banco, Agencia = "3001", NumConta = "12345", Observacao = "" }));
        Assert.Equal(id, Assert.Single(Ok(await contas.ObterPaginadosAsync(new BasePagedQuery { Busca = Contem("Descricao", "Movimento") })).Itens).Id);
        // The same filter on the cash-box listing returns nothing, so a Banco-type account stays
        // out of ObterCaixasPaginadosAsync.
        Assert.Empty(Ok(await contas.ObterCaixasPaginadosAsync(new BasePagedQuery { Busca = Contem("Descricao", "Movimento") })).Itens);

        var conta = Ok(await contas.ObterAsync(id));
        conta.NumConta = "54321";
        // Only NumConta changes, and the read-back checks that Agencia was kept alongside it.
        Ok(await contas.SalvarAsync(conta));
        conta = Ok(await contas.ObterAsync(id));
        Assert.Equal(("3001", "54321"), (conta.Agencia, conta.NumConta));

        Ok(await contas.ExcluirAsync(id));
        Assert.Empty(Ok(await contas.ObterPaginadosAsync(new BasePagedQuery { Busca = Contem("Descricao", "Movimento") })).Itens);
        Assert.DoesNotContain(Ok(await contas.ObterTodosAsync()), c => c.Id == id);
    }

    [Fact]
    public async Task Grupo_de_clientes()
    {
        var grupos = Admin<IGrupoClienteManager>();
        // The save result is ignored and the group is found through the filtered list, which must
        // hold exactly one match.
        Ok(await grupos.SalvarAsync(new GrupoClienteDto { Nome = "Associados Rurais" }));
        var grupo = Assert.Single(Ok(await grupos.ObterPaginadosAsync(new BasePagedQuery { Busca = Contem("Nome", "Rurais") })).Itens);

        grupo.Nome = "Associados Rurais Sul";
        Ok(await grupos.SalvarAsync(grupo));
        Assert.Equal("Associados Rurais Sul", Ok(await grupos.ObterAsync(grupo.Id)).Nome);

        Ok(await grupos.ExcluirAsync(grupo.Id));
        Assert.Empty(Ok(await grupos.ObterPaginadosAsync(new BasePagedQuery { Busca = Contem("Nome", "Rurais") })).Itens);
        Assert.DoesNotContain(Ok(await grupos.ObterTodosAsync()), g => g.Id == grupo.Id);
    }

    [Fact]
    public async Task Grupo_de_usuarios_em_uso_nao_e_excluido()
    {
        var grupos = Admin<IGrupoUsuarioManager>();
        var id = Ok(await grupos.SalvarAsync(new GrupoUsuarioDto { Nome = "Atendentes", Permissoes = ["Clientes.Cadastrar"] }));
        Assert.Equal(id, Assert.Single(Ok(await grupos.ObterPaginadosAsync(new BasePagedQuery { Busca = Contem("Nome", "Atendentes") })).Itens).Id);

        var grupo = Ok(await grupos.ObterAsync(id));
        grupo.Permissoes = ["Clientes.Cadastrar", "Clientes.Editar"];
        Ok(await grupos.SalvarAsync(grupo));
        // Permissions are compared as an ordered sequence, so they must come back in the order
        // they were saved.
        Assert.Equal(["Clientes.Cadastrar", "Clientes.Editar"], Ok(await grupos.ObterAsync(id)).Permissoes);

        var usuarios = Admin<IUsuarioManager>();
        // Any hash string is accepted here and this user never signs in; it only needs to exist to
        // block the group's deletion.
        var usuarioId = Ok(await usuarios.SalvarAsync(new UsuarioDto { Nome = "Atendente", Email = "atendente@teste.local", GrupoUsuarioId = id, NovaSenhaHash = "x" }));
        Recusado(await grupos.ExcluirAsync(id), "Não é possível excluir o grupo, pois há usuários vinculados a ele.");

        var usuario = Ok(await usuarios.ObterAsync(usuarioId));
        // Moving the user to a new group with no permissions frees the original, which can then be
        // deleted.
        usuario.GrupoUsuarioId = Ok(await grupos.SalvarAsync(new GrupoUsuarioDto { Nome = "Caixas", Permissoes = [] }));
        Ok(await usuarios.SalvarAsync(usuario));
        Ok(await grupos.ExcluirAsync(id));
        Assert.Empty(Ok(await grupos.ObterPaginadosAsync(new BasePagedQuery { Busca = Contem("Nome", "Atendentes") })).Itens);
    }

    [Fact]
    public async Task Tipo_de_instalacao()
    {
        var tipos = Admin<ITipoInstalacaoManager>();
        var id = await NovoTipoInstalacaoAsync("Residencial bifásico");
        var tipo = Ok(await tipos.ObterAsync(id));
        tipo.TensaoFase = 220;
        Ok(await tipos.SalvarAsync(tipo));
        Assert.Equal(220, Ok(await tipos.ObterAsync(id)).TensaoFase);
        // A second type with the same description is refused by the duplicate check even with its
        // other fields unset.
        Recusado(await tipos.SalvarAsync(new TipoInstalacaoDto { Descricao = "Residencial bifásico" }), "Já existe um tipo de instalação cadastrado o essa descrição.");

        Ok(await tipos.ExcluirAsync(id));
        // Searching "bifásico" matches only this type, since the other helper descriptions in the
        // class use different words.
        Assert.Empty(Ok(await tipos.TiposInstalacaoPaginadasAsync(new TiposInstalacaoPaginadosQuery { Busca = Contem("Descricao", "bifásico") })).Itens);
        Assert.DoesNotContain(Ok(await tipos.ObterTodosAsync()), t => t.Id == id);
    }

    [Fact]
    public async Task Instalacao_e_usina()
    {
        var instalacoes = Admin<IInstalacaoManager>();
        var clienteId = await NovoClienteAsync("Dono da Usina");
        var tipoId = await NovoTipoInstalacaoAsync("Usina trifásica");
        // A generator offering 5000; the read-back checks both ClienteId and GeracaoOferecia.
        var id = await NovaInstalacaoAsync("3009990001", clienteId, tipoId, geradora: true, geracao: 5000);
        Assert.Equal(id, Assert.Single(Ok(await instalacoes.ObterPaginadosAsync(new BasePagedQuery { Busca = Contem("NumeroInstalacao", "3009990001") })).Itens).Id);
        // The plant listing joins the owner's name and the type's description onto the
        // installation row.
        var usina = Assert.Single(Ok(await instalacoes.ObterUsinasPaginadasAsync(new BasePagedQuery { Busca = Contem("NumeroInstalacao", "3009990001") })).Itens);
        Assert.Equal((id, "Dono da Usina", "Usina trifásica"), (usina.Id, usina.ClienteNome, usina.TipoInstalacaoDescricao));
        // The installation is also reachable from its client's list of installations.
        Assert.Contains(Ok(await Admin<IClienteManager>().GetInstalacoesPorClienteId(clienteId)), i => i.Id == id);

        var instalacao = Ok(await instalacoes.ObterAsync(id));
        Assert.Equal((clienteId, 5000), (instalacao.ClienteId, instalacao.GeracaoOferecia));
        instalacao.EndLogradouro = "Rua das Placas";
        Ok(await instalacoes.SalvarAsync(instalacao));
        Assert.Equal("Rua das Placas", Ok(await instalacoes.ObterAsync(id)).EndLogradouro);
        // A second installation with the same number is refused, and the message repeats the
        // number.
        Recusado(await instalacoes.SalvarAsync(new InstalacaoDto { NumeroInstalacao = "3009990001", ClienteId = clienteId, TipoInstalacaoId = tipoId }),
            "Já existe uma instalação com o número 3009990001.");

        Ok(await instalacoes.ExcluirAsync(id));
        // Once deleted, it no longer appears in the plant listing.
        Assert.Empty(Ok(await instalacoes.ObterUsinasPaginadasAsync(new BasePagedQuery { Busca = Contem("NumeroInstalacao", "3009990001") })).Itens);
    }

    [Fact]
    public async Task Consumidoras_de_uma_usina()
    {
        var instalacoes = Admin<IInstalacaoManager>();
        var clienteId = await NovoClienteAsync("Consórcio de Consumidores");
        var tipoId = await NovoTipoInstalacaoAsync("Geração compartilhada");
        var usinaId = await NovaInstalacaoAsync("3008880001", clienteId, tipoId, geradora: true, geracao: 1000);
        var consumidoraId = await NovaInstalacaoAsync("3008880002", clienteId, tipoId, consumo: 300);

        // Links the consumer to the plant with a quota of 30; the link is then read back from the
        // plant's side.
        Ok(await instalacoes.SalvarConsumidorasAsync(new SalvarConsumidorasCommand
        {
            InstalacaoId = usinaId,
            Consumidoras = [new ConsumidoraGeradoraDto { ConsumidoraId = consumidoraId, GeradoraId = usinaId, Quota = 30 }]
        }));

        var consumidora = Assert.Single(Ok(await instalacoes.ObterConsumidorasAsync(usinaId)));
        Assert.Equal((consumidoraId, "3008880002", 30m), (consumidora.ConsumidoraId, consumidora.ConsumidoraNumInstalacao, consumidora.Quota));
        // Data for months 5 and then 3 of 2026 is saved under the plant's number; the summary
        // below reports 05/2026, so the latest period wins rather than the last one saved.
        foreach (short mes in new short[] { 5, 3 })
        {
            Ok(await Admin<IDadosGeracaoDistribuidaManager>().SavarDadoGD(new DadoGeracaoDistribuidaDto { Instalacao = "3008880001", Modalidade = "Autoconsumo", PeriodoAno = 2026, PeriodoMes = mes }));
        }
        var usina = Ok(await instalacoes.ObterUsinaPorIdAsync(new(usinaId)));
        // GeracaoRestante 700 is 1000 less 300, which is both the consumer's average consumption
        // and a quota of 30 taken as a percentage of 1000, so this case does not tell those two
        // readings apart.
        Assert.Equal(("3008880001", 700, "05/2026"), (usina.NumeroInstalacao, usina.GeracaoRestante, usina.PeridoSaldo));
        var linha = Assert.Single(Ok(await instalacoes.ObterUsinasPaginadasAsync(new BasePagedQuery { Busca = Contem("NumeroInstalacao", "3008880001") })).Itens);
        // The paged plant list carries the same remaining generation plus the quota in use, 30.
        Assert.Equal<(decimal?, decimal?)>((30m, 700m), (linha.QuotaUtilizada, linha.GeracaoRestante));
    }

    [Fact]
    public async Task Contrato_ativo_prende_cliente_e_instalacao()
    {
        var contratos = Admin<IContratoManager>();
        var clienteId = await NovoClienteAsync("Cliente com Contrato");
        var instalacaoId = await NovaInstalacaoAsync("3007770001", clienteId, await NovoTipoInstalacaoAsync("Comercial"), consumo: 500);
        var carteiraId = Ok(await Admin<ICarteiraCobrancaManager>().SaveAsync(new CarteiraCobrancaDto { Nome = "Carteira Sicoob", TipoCobranca = TipoCobranca.SicoobApiBoleto }));
        var consorcioId = Ok(await Admin<IConsorcioManager>().SalvarAsync(new ConsorcioDto { Nome = "Consórcio do Contrato", Cnpj = "11222333000181" }));
        // Before any contract the installation is listed among the client's installations without
        // a contract; after the save it is not.
        Assert.Contains(Ok(await Admin<IClienteManager>().GetInstalacoesSemContratoPorClienteId(clienteId)), i => i.Id == instalacaoId);

        var id = Ok(await contratos.SalvarAsync(new ContratoDto
        {
            ClienteId = clienteId, InstalacaoId = instalacaoId, CarteiraCobrancaId = carteiraId, ConsorcioId = consorcioId,
            TipoContrato = TipoContrato.CompensacaoEnergetica, DataInicio = new DateOnly(2025, 1, 1), Desconto = 10, ValorKwh = 0.8m
        }));
        // The client's contract list is filtered with an equality expression on ClienteId rather
        // than with Contem.
        Assert.Equal(id, Assert.Single(Ok(await Admin<IClienteManager>().GetClienteContratosPaginadosAsync(new BasePagedQuery { Busca = $"ClienteId == {clienteId}" })).Itens).Id);

        var contrato = Ok(await contratos.ObterAsync(id));
        // A newly saved contract comes back Ativo, with the installation number and the billing
        // portfolio's name filled in.
        Assert.Equal((EstadoContrato.Ativo, "3007770001", "Carteira Sicoob"), (contrato.Status, contrato.InstalacaoNumero, contrato.CarteiraCobrancaNome));
        contrato.Desconto = 15;
        Ok(await contratos.SalvarAsync(contrato));
        // The contract is also found by installation number, and it shows the edited discount.
        Assert.Equal(15, Ok(await contratos.ObterContratoInstalacaoQuery("3007770001")).Contrato.Desconto);
        Assert.DoesNotContain(Ok(await Admin<IClienteManager>().GetInstalacoesSemContratoPorClienteId(clienteId)), i => i.Id == instalacaoId);

        // While the contract is active, neither the installation nor the client can be deleted.
        Recusado(await Admin<IInstalacaoManager>().ExcluirAsync(instalacaoId), "Não é possível excluir a instalação, pois ela está vinculada a um contrato ativo.");
        Recusado(await Admin<IClienteManager>().ExcluirAsync(clienteId), "Cliente possui contratos ativos");
    }

    [Fact]
    public async Task Ufs_municipios_e_cep()
    {
        var localizacao = Admin<ILocalizacaoManager>();
        var ufs = Ok(await localizacao.GetUfs());
        // Twenty-seven units: the 26 states plus the Federal District.
        Assert.Equal(27, ufs.Count);
        var mg = Assert.Single(ufs, u => u.Sigla == "MG");

        Assert.Contains(Ok(await localizacao.GetMunicipiosPorUfId(mg.Id)), m => m.Nome == "Belo Horizonte");
        // Filter terms can be joined with &&, here limiting the municipality search to MG.
        Assert.Equal("Belo Horizonte", Assert.Single(Ok(await localizacao.GetMunicipiosPorUfIdPaginados(new BasePagedQuery { Busca = $"UfId={mg.Id} && " + Contem("Nome", "Belo") })).Itens).Nome);

        // Looking up this CEP gives MG's id and Belo Horizonte.
        var cep = Ok(await localizacao.BuscarCep("30000000"));
        Assert.Equal((mg.Id, "Belo Horizonte"), (cep.UfId, cep.MunicipioNome));
    }

    [Fact]
    public async Task Campo_obrigatorio_ausente_e_recusado()
    {
        // Each save lacks a required field and must be refused with the server's message for it;
        // for an empty ContratoDto the carteira message is the one expected.
        Recusado(await Admin<IClienteManager>().SaveAsync(new ClienteDto { CpfCnpj = "52998224725" }), "O nome do cliente deve ser preenchido.");
        Recusado(await Admin<IConsorcioManager>().SalvarAsync(new ConsorcioDto { Cnpj = "11222333000181" }), "O nome do consórcio deve ser informado");
        Recusado(await Admin<IInstalacaoManager>().SalvarAsync(new InstalacaoDto()), "O número da instalação deve ser informado");
        Recusado(await Admin<IContratoManager>().SalvarAsync(new ContratoDto()), "A carteira de cobrança deve ser selecionada");
    }
}
