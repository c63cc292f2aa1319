/*
 * Data-access contract for the handlers: one DbSet per entity plus both save methods, so handlers
 * query and change entities and then persist through SaveChanges or SaveChangesAsync.
 */
using ElleTra.Domain.Entities;
using Microsoft.EntityFrameworkCore;

namespace ElleTra.Application.Interfaces.Context;

public interface IElleTraContext
{
    DbSet<Arquivo> Arquivos { get; }
    DbSet<Banco> Bancos { get; }
    DbSet<CarteiraCobranca> CarteirasCobranca { get; }
    DbSet<Cep> Ceps { get; }
    DbSet<Cliente> Clientes { get; }
    DbSet<Config> Configs { get; }
    DbSet<Consorcio> Consorcios { get; }
    DbSet<ConsumidoraGeradora> ConsumidorasGeradoras { get; }
    DbSet<Conta> Contas { get; }
    DbSet<Contrato> Contratos { get; }
    DbSet<DadoGeracaoDistribuida> DadosGeracaoDistribuida { get; }
    DbSet<GrupoCliente> GruposClientes { get; }
    DbSet<GrupoUsuario> GruposUsuarios { get; }
    DbSet<Instalacao> Instalacoes { get; }
    DbSet<Movimentacao> Movimentacoes { get; }
    DbSet<Municipio> Municipios { get; }
    DbSet<Recebimento> Recebimentos { get; }
    DbSet<TipoInstalacao> TipoInstalacoes { get; }
    DbSet<Titulo> Titulos { get; }
    DbSet<Uf> Ufs { get; }
    DbSet<Usuario> Usuarios { get; }

    int SaveChanges();
    /// <summary>
    /// Most handlers pass their token here; TituloBaixadoHandler uses the synchronous SaveChanges,
    /// and the liquidation and EmAberto handlers omit the token.
    /// </summary>
    Task<int> SaveChangesAsync(CancellationToken cancellationToken = default);
}
