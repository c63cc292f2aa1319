/*
 * Drives the client features through the server's own MediatR pipeline and through the client
 * managers signed in as the administrator. Covered are full and pre-registration, the
 * password-reset e-mail, redefining the password by token, and the client look-ups. Cadastro
 * builds a registration command with a fresh CPF and the first seeded município. ClienteDoEmail
 * reads the stored row back after each send, so the asserts check what was committed and not what
 * the command held. All tests of the class share one database, so each test makes clients with
 * names and e-mails of its own.
 */
using System.Text;
using ElleTra.Application.Features.Clientes.Commands.AutoCadastro;
using ElleTra.Application.Features.Clientes.Commands.RedefinirSenha;
using ElleTra.Application.Features.Clientes.Commands.ResetarSenha;
using ElleTra.Application.Features.Clientes.Queries.GetCliente;
using ElleTra.Application.Features.Clientes.Queries.GetPreAutoCadastro;
using ElleTra.Application.Models;
using ElleTra.Domain.Entities;
using ElleTra.Infra.Client.Managers.Clientes;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using static ElleTra.Tests.Server.ServidorFixture<ElleTra.Tests.Server.MediadorClientesTests>;

namespace ElleTra.Tests.Server;

/// <summary>The clients' requests that no screen sends: self-registration, password reset, look-ups.</summary>
public class MediadorClientesTests(ServidorFixture<MediadorClientesTests> servidor) : IClassFixture<ServidorFixture<MediadorClientesTests>>
{
    private async Task<AutoCadastroCommand> Cadastro(string nome, bool preCadastro = false) => new()
    {
        Nome = nome,
        CpfCnpj = MediadorDados.Cpf(),
        Email = $"{nome.Replace(' ', '.').ToLowerInvariant()}@teste.local",
        HashSenha = Utilidades.GetHashString("Senha@1"),
        TelefoneCelular = "31987654321",
        DataNascimento = new DateTime(1990, 5, 1),
        EndLogradouro = "Rua A",
        EndNumero = "5",
        EndBairro = "Centro",
        EndCep = "30110-000",
        MunicipioId = await servidor.Servicos.NoContexto(db => db.Municipios.Select(x => x.Id).FirstAsync()),
        PreCadastro = preCadastro
    };

    /// <summary>
    /// The read uses a scope of its own and no tracking, so it sees the committed row. SingleAsync
    /// fails the test if no client, or more than one, has the e-mail.
    /// </summary>
    private Task<Cliente> ClienteDoEmail(string email) =>
        servidor.Servicos.NoContexto(db => db.Clientes.AsNoTracking().SingleAsync(x => x.Email == email));

    [Fact]
    public async Task AutoCadastro_cria_o_cliente_que_o_pre_cadastro_devolve()
    {
        var cadastro = await Cadastro("Maria Auto Cadastro");

        // The first registration must succeed before the read-back means anything.
        Ok(await servidor.EnviarAsync(cadastro));

        // The pre-registration query finds the client by e-mail alone.
        var lido = Ok(await servidor.EnviarAsync(new GetPreCadastroQuery { Email = cadastro.Email }));
        Assert.Equal(cadastro.Nome, lido.Nome);
        // The CEP went in as "30110-000" and comes back as "30110000", so the hyphen is dropped on
        // the way.
        Assert.Equal("30110000", lido.EndCep);
        Assert.Equal(cadastro.HashSenha, lido.HashSenha);
        Assert.Equal(cadastro.DataNascimento, lido.DataNascimento);
        // The same command sent again is refused, and the message names the repeated Nome.
        Recusado(await servidor.EnviarAsync(cadastro), "Já existe um usuário cadastrado com esse Nome");
    }

    [Fact]
    public async Task AutoCadastro_em_pre_cadastro_cria_ou_completa_o_cliente_sem_senha_e_recusa_o_que_ja_tem()
    {
        // With PreCadastro set, the command completes an existing client of the same e-mail
        // instead of creating one.
        var cadastro = await Cadastro("Joao Pre Cadastro", preCadastro: true);
        // This bare client has a name and the e-mail but no password hash, as left by an earlier
        // pre-registration.
        await servidor.Servicos.Adicionar(new Cliente { Nome = "João", Email = cadastro.Email, CriadoEm = DateTime.Now });

        // The send must overwrite the bare row's name and set its hash; the two asserts below
        // check both.
        Ok(await servidor.EnviarAsync(cadastro));

        var cliente = await ClienteDoEmail(cadastro.Email);
        Assert.Equal(cadastro.Nome, cliente.Nome);
        Assert.Equal(cadastro.HashSenha, cliente.HashSenha);
        // Once the row has a password, the same e-mail is refused.
        Recusado(await servidor.EnviarAsync(cadastro), "Já existe um usuário cadastrado com esse Email");

        // An e-mail with no customer yet gets a new one.
        var novo = await Cadastro("Ana Pre Cadastro", preCadastro: true);
        // This e-mail has no row yet, so the send creates one.
        Ok(await servidor.EnviarAsync(novo));
        Assert.Equal(novo.Nome, (await ClienteDoEmail(novo.Email)).Nome);
    }

    [Fact]
    public async Task ResetarSenha_grava_o_token_e_escreve_o_email_com_o_link()
    {
        var cliente = await servidor.Servicos.NovoCliente();

        // The BaseUrl ends in a slash, and the link asserted below is that base followed by
        // "redefinir-senha/" and the token.
        Ok(await servidor.EnviarAsync(new ResetarSenhaCommand { Email = cliente.Email, BaseUrl = "http://127.0.0.1:5080/" }));

        var token = (await ClienteDoEmail(cliente.Email)).ResetSenhaToken;
        Assert.NotNull(token);
        // The pickup directory is set in configuration relative to the server's content root,
        // where the server drops each mail as an .eml file.
        var pasta = Path.Combine(servidor.Servicos.GetRequiredService<IHostEnvironment>().ContentRootPath, servidor.Configuracao["Email:PickupDirectory"]);
        // Other tests or runs can leave mails in the same folder, so the file is picked by the
        // link carrying this client's token. Single fails if none or several match.
        var arquivo = Directory.GetFiles(pasta, "*.eml").Single(x => LerEmail(x).Contains($"redefinir-senha/{token}"));
        var email = LerEmail(arquivo);
        // The file is deleted once read, so the folder does not grow from run to run.
        File.Delete(arquivo);
        Assert.Contains($"To: {cliente.Email}", email);
        Assert.Contains($"href=\"http://127.0.0.1:5080/redefinir-senha/{token}\"", email);
        // A second request right after the first is refused with the five-minute wait message.
        Recusado(await servidor.EnviarAsync(new ResetarSenhaCommand { Email = cliente.Email, BaseUrl = "http://127.0.0.1:5080/" }),
            "Já foi enviado um email para: " + cliente.Email + " com as instruções de redefinição de senha. Para requisitar outra redefinição você precisa aguardar no mínimo 5 minutos");
    }

    [Fact]
    public async Task RedefinirSenha_grava_o_novo_hash_e_recusa_token_usado_ou_expirado()
    {
        var cliente = await servidor.Servicos.NovoCliente();
        // The token is written straight to the row with DefinirToken, so this test does not depend
        // on the reset e-mail.
        var token = Guid.NewGuid();
        await DefinirToken(cliente.Id, token, DateTimeOffset.Now.AddMinutes(30));
        var novoHash = Utilidades.GetHashString("Nova@123");

        Ok(await servidor.EnviarAsync(new RedefinirSenhaCommand { Token = token, NovoHash = novoHash }));
        Assert.Equal(novoHash, (await ClienteDoEmail(cliente.Email)).HashSenha);
        // After one use the same token is refused as invalid, so a used token cannot be replayed.
        Recusado(await servidor.EnviarAsync(new RedefinirSenhaCommand { Token = token, NovoHash = "OUTRO" }), "Token inválido");

        // The token is restored but with an expiry one minute in the past. The refusal must then
        // say expired, and the hash must stay the one set above.
        await DefinirToken(cliente.Id, token, DateTimeOffset.Now.AddMinutes(-1));
        Recusado(await servidor.EnviarAsync(new RedefinirSenhaCommand { Token = token, NovoHash = "OUTRO" }), "Token expirado");
        Assert.Equal(novoHash, (await ClienteDoEmail(cliente.Email)).HashSenha);
    }

    [Fact]
    public async Task GetCliente_devolve_o_cliente_com_o_municipio()
    {
        var cliente = await servidor.Servicos.NovoCliente();

        // Uf is included so its Sigla can be compared with the flattened field of the query's
        // answer.
        var municipio = await servidor.Servicos.NoContexto(db => db.Municipios.Include(x => x.Uf).SingleAsync(x => x.Id == cliente.MunicipioId));

        // GetClienteQuery answers with the município name and UF acronym copied into flat fields.
        var lido = Ok(await servidor.EnviarAsync(new GetClienteQuery(cliente.Id)));

        Assert.Equal(cliente.CpfCnpj, lido.CpfCnpj);
        Assert.Equal(municipio.Nome, lido.MunicipioNome);
        Assert.Equal(municipio.Uf.Sigla, lido.UfSigla);
    }

    [Fact]
    public async Task ClienteManager_busca_para_selecao_e_le_o_modelo_de_edicao()
    {
        var cliente = await servidor.Servicos.NovoCliente();
        // Admin is the client side over the server's HTTP client, so these calls go through the
        // real API.
        var clientes = servidor.Admin.GetRequiredService<IClienteManager>();

        // The selection search by CPF must find exactly this client, since each CPF is unique.
        var achados = Ok(await clientes.GetClientesSelecaoAsync(cliente.CpfCnpj));
        var modelo = Ok(await clientes.GetAddEditModelByIdAsync(cliente.Id));

        Assert.Equal(cliente.Id, Assert.Single(achados).Id);
        Assert.Equal(cliente.Nome, modelo.Model.Nome);
        Assert.Equal(cliente.EndCep, modelo.Model.EndCep);
    }

    /// <summary>
    /// ExecuteUpdateAsync writes both columns in a single UPDATE, without loading the entity. The
    /// casts to nullable types match the nullable properties.
    /// </summary>
    private Task DefinirToken(int clienteId, Guid token, DateTimeOffset expiracao) =>
        servidor.Servicos.NoContexto(db => db.Clientes.Where(x => x.Id == clienteId)
            .ExecuteUpdateAsync(s => s.SetProperty(x => x.ResetSenhaToken, (Guid?)token).SetProperty(x => x.ResetSenhaExpiracao, (DateTimeOffset?)expiracao)));

    /// <summary>The .eml as text, its body decoded where it went in base64.</summary>
    private static string LerEmail(string arquivo)
    {
        // LerEmail splits the text at the first blank line into headers and body.
        var texto = File.ReadAllText(arquivo);
        // The limit of 2 keeps any later blank lines inside the body.
        var partes = texto.Split("\r\n\r\n", 2);
        // The base64 check looks at the first header block only. When it matches, the body lines
        // are joined, decoded as UTF-8 and appended to the headers. Otherwise the raw text is
        // returned.
        return partes[0].Contains("Content-Transfer-Encoding: base64")
            ? partes[0] + Encoding.UTF8.GetString(Convert.FromBase64String(partes[1].Replace("\r\n", "")))
            : texto;
    }
}
