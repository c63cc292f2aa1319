/*
 * Maps the domain entities onto Entity Framework Core and serves as the IElleTraContext that the
 * application layer queries and saves through. Each set property is a read-only wrapper over
 * Set<T>(), so EF needs no setter to fill it. OnModelCreating declares only the relationships
 * whose pairing or key column the naming conventions cannot work out. Every other relation is left
 * to convention.
 */
using ElleTra.Application.Interfaces.Context;
using ElleTra.Domain.Entities;
using Microsoft.EntityFrameworkCore;

namespace ElleTra.Server.Context;

public class ElleTraContext(DbContextOptions<ElleTraContext> options) : DbContext(options), IElleTraContext
{
    public DbSet<Arquivo> Arquivos => Set<Arquivo>();
    public DbSet<Banco> Bancos => Set<Banco>();
    public DbSet<CarteiraCobranca> CarteirasCobranca => Set<CarteiraCobranca>();
    public DbSet<Cep> Ceps => Set<Cep>();
    public DbSet<Cliente> Clientes => Set<Cliente>();
    public DbSet<Config> Configs => Set<Config>();
    public DbSet<Consorcio> Consorcios => Set<Consorcio>();
    public DbSet<ConsumidoraGeradora> ConsumidorasGeradoras => Set<ConsumidoraGeradora>();
    public DbSet<Conta> Contas => Set<Conta>();
    public DbSet<Contrato> Contratos => Set<Contrato>();
    public DbSet<DadoGeracaoDistribuida> DadosGeracaoDistribuida => Set<DadoGeracaoDistribuida>();
    public DbSet<GrupoCliente> GruposClientes => Set<GrupoCliente>();
    public DbSet<GrupoUsuario> GruposUsuarios => Set<GrupoUsuario>();
    public DbSet<Instalacao> Instalacoes => Set<Instalacao>();
    public DbSet<Movimentacao> Movimentacoes => Set<Movimentacao>();
    public DbSet<Municipio> Municipios => Set<Municipio>();
    public DbSet<Recebimento> Recebimentos => Set<Recebimento>();
    public DbSet<TipoInstalacao> TipoInstalacoes => Set<TipoInstalacao>();
    public DbSet<Titulo> Titulos => Set<Titulo>();
    public DbSet<Uf> Ufs => Set<Uf>();
    public DbSet<Usuario> Usuarios => Set<Usuario>();

    protected override void OnModelCreating(ModelBuilder modelBuilder)
    {
        // Entities with two navigations to the same type: EF cannot pair them by itself.
        modelBuilder.Entity<Usuario>().HasOne(x => x.CaixaRecebimento).WithMany(x => x.Usuarios).HasForeignKey(x => x.CaixaRecebimentoId);
        // CaixaRecebimentoId feeds Usuarios and CaixaDestinoFechamentoId feeds UsuariosFechamento.
        // Swapping the WithMany arguments would silently swap which users each list returns.
        modelBuilder.Entity<Usuario>().HasOne(x => x.CaixaDestinoFechamento).WithMany(x => x.UsuariosFechamento).HasForeignKey(x => x.CaixaDestinoFechamentoId);

        modelBuilder.Entity<Movimentacao>().HasOne(x => x.ContaOrigem).WithMany(x => x.MovimentacoesOrigem).HasForeignKey(x => x.ContaOrigemId);
        // A Movimentacao from Conta 1 to Conta 2 is listed in Conta 1's MovimentacoesOrigem and in
        // Conta 2's MovimentacoesDestino.
        modelBuilder.Entity<Movimentacao>().HasOne(x => x.ContaDestino).WithMany(x => x.MovimentacoesDestino).HasForeignKey(x => x.ContaDestinoId);

        // A plant's Consumidoras are the rows where it is the Geradora, and the other way round.
        modelBuilder.Entity<ConsumidoraGeradora>().HasOne(x => x.Geradora).WithMany(x => x.Consumidoras).HasForeignKey(x => x.GeradoraId);
        // Example: a row with GeradoraId 5 and ConsumidoraId 9 appears in instance 5's
        // Consumidoras and in instance 9's Geradoras.
        modelBuilder.Entity<ConsumidoraGeradora>().HasOne(x => x.Consumidora).WithMany(x => x.Geradoras).HasForeignKey(x => x.ConsumidoraId);

        // The key names differ from the navigations' names.
        modelBuilder.Entity<CarteiraCobranca>().HasOne(x => x.CarteiraParaBaixaViaPix).WithMany().HasForeignKey(x => x.CarteiraIdParaBaixaViaPix);
        // SessaoCliente and TransacaoPix have no set property above, so these calls are what bring
        // them into the model. Here DevotoId, not a ClienteId, is the column that points at
        // Cliente.
        modelBuilder.Entity<SessaoCliente>().HasOne(x => x.Cliente).WithMany(x => x.Sessoes).HasForeignKey(x => x.DevotoId);
        // In a one-to-one, EF cannot tell which side holds the key. The generic argument puts
        // RecebimentoId on TransacaoPix, which makes Recebimento the principal.
        modelBuilder.Entity<TransacaoPix>().HasOne(x => x.Recebimento).WithOne(x => x.TransacaoPix).HasForeignKey<TransacaoPix>(x => x.RecebimentoId);
    }
}
