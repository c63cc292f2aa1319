/*
 * Drives the server through the client-side managers to check sign-in, password change, user
 * editing and deletion, and permission-gated client registration. All tests share one
 * ServidorFixture: Admin resolves services from its administrator session, NovaSessao gives a
 * session with nobody signed in, and EntrarAsync signs a user in and returns that user's services.
 * NovoUsuarioAsync saves a group with the requested permissions and then a user in it.
 */
using System.Security.Claims;
using ElleTra.Application.Features;
using ElleTra.Application.Features.Usuarios.Commands;
using ElleTra.Application.Models;
using ElleTra.Application.Models.DTOs;
using ElleTra.Infra.Client.Managers.Authentication;
using ElleTra.Infra.Client.Managers.Clientes;
using ElleTra.Infra.Client.Managers.GruposUsuarios;
using ElleTra.Infra.Client.Managers.Usuarios;
using ElleTra.Shared.Constants.Permission;
using Microsoft.Extensions.DependencyInjection;
using static ElleTra.Tests.Server.ServidorFixture<ElleTra.Tests.Server.AutenticacaoTests>;

namespace ElleTra.Tests.Server;

/// <summary>Sign-in, the users register, password change and the permission checks.</summary>
public class AutenticacaoTests(ServidorFixture<AutenticacaoTests> servidor) : IClassFixture<ServidorFixture<AutenticacaoTests>>
{
    /// <summary>
    /// The class fixture is shared by every test here, so data persists between tests and each test
    /// uses its own user name.
    /// </summary>
    private T Admin<T>() => servidor.Admin.GetRequiredService<T>();

    /// <summary>A user in a new group holding these permissions, saved as UsuarioPage does.</summary>
    private async Task<(int Id, string Email)> NovoUsuarioAsync(string nome, string senha, params string[] permissoes)
    {
        // Permissions belong to the group, so the group is saved first and its id given to the
        // user.
        var grupoId = Ok(await Admin<IGrupoUsuarioManager>().SalvarAsync(new GrupoUsuarioDto { Nome = "Grupo de " + nome, Permissoes = permissoes }));
        var email = $"{nome.ToLowerInvariant()}@teste.local";
        var id = Ok(await Admin<IUsuarioManager>().SalvarAsync(new UsuarioDto { Nome = nome, Email = email, GrupoUsuarioId = grupoId, NovaSenhaHash = Utilidades.GetHashString(senha) }));
        return (id, email);
    }

    [Fact]
    public async Task Administrador_entra_e_senha_errada_e_recusada()
    {
        var sessao = servidor.NovaSessao();
        var email = servidor.Configuracao["Seed:Email"];
        // A new session has nobody signed in, so listing users must fail before the login below.
        Assert.False((await sessao.GetRequiredService<IUsuarioManager>().ObterPaginadosAsync(new BasePagedQuery())).Succeeded);
        Recusado(await Login(sessao, email, "senha-errada"), "Credenciais inválidas.");

        Ok(await Login(sessao, email, servidor.Configuracao["Seed:Senha"]));
        var usuario = await sessao.GetRequiredService<IAuthenticationManager>().CurrentUser();
        Assert.Equal(email, usuario.FindFirst(ClaimTypes.Email).Value);
        // Assert.Contains on two strings is a substring test on the first role claim's value, so
        // it passes whether that claim holds one permission or several together.
        Assert.Contains(Permissions.Clientes.CadastrarSemCpfCnpj, usuario.FindFirst(ClaimTypes.Role).Value);
        Assert.Contains(Ok(await sessao.GetRequiredService<IUsuarioManager>().ObterPaginadosAsync(new BasePagedQuery())).Itens, u => u.Email == email);
    }

    [Fact]
    public async Task Usuario_editado_guarda_a_senha_e_excluido_nao_entra()
    {
        var usuarios = Admin<IUsuarioManager>();
        var (id, email) = await NovoUsuarioAsync("Beatriz", "senha-da-bia");
        // The search goes as expression text; exactly one user named Beatriz must match, and it
        // must be the one just created.
        Assert.Equal(id, Assert.Single(Ok(await usuarios.ObterPaginadosAsync(new BasePagedQuery { Busca = "Nome.Contains(\"Beatriz\")" })).Itens).Id);

        var usuario = Ok(await usuarios.ObterAsync(id));
        Assert.Equal("Grupo de Beatriz", usuario.GrupoUsuarioNome);
        usuario.Nome = "Beatriz Lima";
        // The user read back is saved with only the name changed; signing in with the first
        // password afterwards shows the save kept it.
        Ok(await usuarios.SalvarAsync(usuario));
        Assert.Equal("Beatriz Lima", Ok(await usuarios.ObterAsync(id)).Nome);
        await servidor.EntrarAsync(email, "senha-da-bia");

        Ok(await usuarios.ExcluirAsync(id));
        Assert.Empty(Ok(await usuarios.ObterPaginadosAsync(new BasePagedQuery { Busca = "Nome.Contains(\"Beatriz\")" })).Itens);
        // After deletion the user is neither listed nor able to sign in from a new session.
        Assert.False((await Login(servidor.NovaSessao(), email, "senha-da-bia")).Succeeded);
    }

    [Fact]
    public async Task Troca_de_senha_vale_no_login_seguinte()
    {
        var (_, email) = await NovoUsuarioAsync("Carlos", "antiga123");
        var usuarios = (await servidor.EntrarAsync(email, "antiga123")).GetRequiredService<IUsuarioManager>();

        // A wrong old-password hash is refused and the password stays as it was, which the correct
        // change below relies on.
        Recusado(await usuarios.AlterarSenhaAsync(new AlterarSenhaUsuarioCommand { HashSenhaAntiga = Utilidades.GetHashString("outra"), HashSenhaNova = Utilidades.GetHashString("nova123") }),
            "Senha antiga inválida");
        Ok(await usuarios.AlterarSenhaAsync(new AlterarSenhaUsuarioCommand { HashSenhaAntiga = Utilidades.GetHashString("antiga123"), HashSenhaNova = Utilidades.GetHashString("nova123") }));
        Ok(await usuarios.VerificarSenhaAsync(new VerificarSenhaCommand { HashSenha = Utilidades.GetHashString("nova123") }));

        // The old password no longer works from a new session, while the new one does.
        Recusado(await Login(servidor.NovaSessao(), email, "antiga123"), "Credenciais inválidas.");
        await servidor.EntrarAsync(email, "nova123");
    }

    [Fact]
    public async Task Cliente_sem_cpf_so_com_a_permissao()
    {
        var (_, email) = await NovoUsuarioAsync("Daniela", "senha123", Permissions.Clientes.Cadastrar);
        var clientes = (await servidor.EntrarAsync(email, "senha123")).GetRequiredService<IClienteManager>();

        // This user holds only Clientes.Cadastrar: a client without CPF/CNPJ is refused, one with
        // a CNPJ is accepted, and the administrator session may save the undocumented client.
        Recusado(await clientes.SaveAsync(new ClienteDto { Nome = "Cliente sem documento" }), "O CPF do cliente deve ser informado.");
        Ok(await clientes.SaveAsync(new ClienteDto { Nome = "Cliente com documento", CpfCnpj = "11222333000181" }));
        Ok(await Admin<IClienteManager>().SaveAsync(new ClienteDto { Nome = "Cliente sem documento" }));
    }
}
