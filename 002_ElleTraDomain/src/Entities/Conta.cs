/*
 * Models a cash or bank account with balances, opening and closing times and bank details. It
 * collects the charge wallets, users, receipts and movements tied to the account.
 */
using System.Text.Json.Serialization;
using ElleTra.Domain.Enums;

namespace ElleTra.Domain.Entities;

public class Conta
{
    public int Id { get; set; }
    public string Descricao { get; set; }
    public DateTime DataCadastro { get; set; }
    public DateTime? UltimaAbertura { get; set; }
    public DateTime? UltimoFechamento { get; set; }
    public decimal Saldo { get; set; }
    public decimal TrocoFixo { get; set; }
    public decimal SaldoInicial { get; set; }
    public string Observacao { get; set; }
    /// <summary>
    /// Aberto is a nullable bool, so an account can be open, closed or unset.
    /// </summary>
    public bool? Aberto { get; set; }
    public TipoConta Tipo { get; set; }
    public string Agencia { get; set; }
    public string AgenciaDv { get; set; }
    public string NumConta { get; set; }
    public string ContaDv { get; set; }
    public int? BancoId { get; set; }
    public bool Excluido { get; set; } = false;

    public virtual Banco? Banco { get; set; }
    [JsonIgnore]
    public virtual ICollection<CarteiraCobranca> CarteirasCobranca { get; } = [];
    /// <summary>
    /// Users are tracked in two separate lists, Usuarios and UsuariosFechamento.
    /// </summary>
    [JsonIgnore]
    public virtual ICollection<Usuario> Usuarios { get; } = [];
    [JsonIgnore]
    public virtual ICollection<Usuario> UsuariosFechamento { get; } = [];
    [JsonIgnore]
    public virtual ICollection<Recebimento> Recebimentos { get; } = [];
    /// <summary>
    /// Movimentacao references a Conta twice, as origin and as destination, so each side has its
    /// own collection here.
    /// </summary>
    [JsonIgnore]
    public virtual ICollection<Movimentacao> MovimentacoesDestino { get; } = [];
    [JsonIgnore]
    public virtual ICollection<Movimentacao> MovimentacoesOrigem { get; } = [];
}
