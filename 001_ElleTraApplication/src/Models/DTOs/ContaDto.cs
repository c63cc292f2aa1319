/*
 * Property-only carrier with no behaviour. The enum import supplies TipoConta, and the bank fields
 * from Agencia through BancoNome are all nullable, so they may stay empty.
 */
using ElleTra.Domain.Enums;

namespace ElleTra.Application.Models.DTOs;
public class ContaDto
{
    public int Id { get; set; }
    public string Descricao { get; set; } = null!;
    public DateTime DataCadastro { get; set; }
    public DateTime? UltimaAbertura { get; set; }
    public DateTime? UltimoFechamento { get; set; }
    public decimal Saldo { get; set; }
    public decimal TrocoFixo { get; set; }
    public decimal SaldoInicial { get; set; }
    public string Observacao { get; set; } = null!;
    /// <summary>
    /// Nullable bool, so it has three states: true, false, or null when no value was given.
    /// </summary>
    public bool? Aberto { get; set; }
    public TipoConta Tipo { get; set; }
    public string? Agencia { get; set; }
    public string? AgenciaDv { get; set; }
    public string? NumConta { get; set; }
    public string? ContaDv { get; set; }
    public int? BancoId { get; set; }
    public string? BancoNome { get; set; }
    public bool Excluido { get; set; }
}
