/*
 * Property-only carrier with no logic. The enum import supplies ModoPagamento, OrigemRecebimento
 * and SituacaoRecebimento, and most links, periods and references are nullable.
 */
using ElleTra.Domain.Enums;

namespace ElleTra.Application.Models.DTOs;
public class RecebimentoDto
{
    public int Id { get; set; }
    public decimal Valor { get; set; }
    public decimal DescontoAplicado { get; set; }
    public ModoPagamento ModoPagamento { get; set; }
    public OrigemRecebimento Origem { get; set; }
    public SituacaoRecebimento Situacao { get; set; }
    public DateTime DataCadastro { get; set; }
    /// <summary>
    /// The payment moment is split into a DateOnly and a TimeOnly, both nullable, while
    /// DataCadastro keeps a full DateTime.
    /// </summary>
    public DateOnly? DataPagamento { get; set; }
    public TimeOnly? HoraPagamento { get; set; }
    public DateOnly? DataVencimento { get; set; }
    public int? MesRef { get; set; }
    public int? AnoRef { get; set; }
    public bool Excluido { get; set; }
    public DateOnly? PeriodoInicio { get; set; }
    public DateOnly? PeriodoFim { get; set; }
    public int? ContratoId { get; set; }
    public int? ClienteId { get; set; }
    public string? ClienteNome { get; set; }
    public int? CaixaDestinoId { get; set; }
    public string CaixaDestinoDescricao { get; set; } = null!;
    public string? Descricao { get; set; }
    public int? UsuarioId { get; set; }
    public string UsuarioNome { get; set; } = null!;
}
