/*
 * Tests the settings command and query, the user photo query and the account transfer call, each
 * on rows the test makes itself through the fixture helpers. Results are checked both in the
 * mediator's response and in the database as read back in a fresh scope.
 */
using ElleTra.Application.Features.Configs.Commands;
using ElleTra.Application.Features.Configs.Queries;
using ElleTra.Application.Features.Usuarios.Queries;
using ElleTra.Application.Models.DTOs;
using ElleTra.Application.Models.Requests;
using ElleTra.Domain.Entities;
using ElleTra.Infra.Client.Managers.Contas;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using static ElleTra.Tests.Server.ServidorFixture<ElleTra.Tests.Server.MediadorConfigsTests>;

namespace ElleTra.Tests.Server;

/// <summary>Settings, user photo and the account transfer: calls that no page makes.</summary>
public class MediadorConfigsTests(ServidorFixture<MediadorConfigsTests> servidor) : IClassFixture<ServidorFixture<MediadorConfigsTests>>
{
    /// <summary>
    /// A short fixed byte array serves as the content of both the user photo and the company logo,
    /// and is compared by value.
    /// </summary>
    private static readonly byte[] Imagem = [0x89, 0x50, 0x4E, 0x47, 1, 2, 3];

    [Fact]
    public async Task FotoUsuario_recusa_usuario_sem_foto_e_devolve_a_que_ele_ganhou()
    {
        // A Usuario needs a group, so the first seeded one is taken.
        var grupoId = await servidor.Servicos.NoContexto(db => db.GruposUsuarios.Select(x => x.Id).FirstAsync());
        var usuario = await servidor.Servicos.Adicionar(new Usuario { Nome = "Fotografado", SenhaHash = "X", GrupoUsuarioId = grupoId });

        // Before a photo is attached, the query is refused with its message rather than returning
        // empty data.
        Recusado(await servidor.EnviarAsync(new FotoUsuarioQuery(usuario.Id)), "Usuário não possui foto.");
        // The photo is attached through a tracked user found in a fresh context, and SaveChanges
        // inserts the new Arquivo with it.
        await servidor.Servicos.NoContexto(async db =>
        {
            (await db.Usuarios.FindAsync(usuario.Id)).FotoUsuario = new Arquivo { Nome = "foto.png", Bytes = Imagem };
            return await db.SaveChangesAsync();
        });

        var foto = Ok(await servidor.EnviarAsync(new FotoUsuarioQuery(usuario.Id)));
        Assert.Equal("foto.png", foto.Nome);
        Assert.Equal(Imagem, foto.Bytes);
    }

    [Fact]
    public async Task AddEditConfigs_altera_a_config_que_ObterConfigs_devolve()
    {
        // Read once first, so the seeded row sits in the cache that the edit must clear.
        Assert.Null((await servidor.EnviarAsync(new ObterConfigsQuery())).RazaoSocial);
        var modelo = new ConfigDto { RazaoSocial = "Solar Compartilhada Ltda", Cnpj = "11222333000181", LogoEmpresaNomeArquivo = "logo.png", LogoEmpresaBytes = Imagem };

        // The command answers with the id of the config row it saved.
        var id = Ok(await servidor.EnviarAsync(new AddEditConfigsCommand { Model = modelo }));

        // Read again after the edit; the values must be the new ones, not the ones the first read
        // left.
        var config = await servidor.EnviarAsync(new ObterConfigsQuery());
        Assert.Equal((id, "Solar Compartilhada Ltda", "11222333000181"), (config.Id, config.RazaoSocial, config.Cnpj));
        Assert.Equal(Imagem, config.LogoEmpresa.Bytes);
        // A model without CNPJ is refused with the validation message.
        Recusado(await servidor.EnviarAsync(new AddEditConfigsCommand { Model = new ConfigDto { RazaoSocial = "Sem CNPJ" } }), "CNPJ é obrigatório");
    }

    [Fact]
    public async Task ContaManager_EfetuarTransferenciaEntreContasAsync_responde_que_o_recurso_vem_em_breve()
    {
        // The origin starts at 100 and the destination at the default balance.
        var origem = await servidor.Servicos.Adicionar(new Conta { Descricao = "Origem", Saldo = 100m, DataCadastro = DateTime.Now });
        var destino = await servidor.Servicos.Adicionar(new Conta { Descricao = "Destino", DataCadastro = DateTime.Now });

        Recusado(await servidor.Admin.GetRequiredService<IContaManager>().EfetuarTransferenciaEntreContasAsync(new TransferenciaRequest(origem.Id, destino.Id, 30m)),
            "Recurso disponível em breve...");

        // Balances are ordered by Id, and the origin was created first, so [100, 0] shows that no
        // amount moved.
        var saldos = await servidor.Servicos.NoContexto(db => db.Contas.Where(x => x.Id == origem.Id || x.Id == destino.Id).OrderBy(x => x.Id).Select(x => x.Saldo).ToListAsync());
        Assert.Equal(new[] { 100m, 0m }, saldos);
    }
}
