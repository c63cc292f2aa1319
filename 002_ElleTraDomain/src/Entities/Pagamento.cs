/*
 * Outgoing payment record with optional category, supplier, source account and user, each held as
 * a nullable id and navigation pair. The entity only carries data and keeps no rules linking its
 * amounts, dates and Pago flag.
 */
using System.Text.Json.Serialization;
using ElleTra.Domain.Enums;

namespace ElleTra.Domain.Entities;

public class Pagamento
{
    public int Id { get; set; }
    public decimal Valor { get; set; }
    public decimal ValorPago { get; set; }
    public decimal DescontoAplicado { get; set; }
    public ModoPagamento ModoPagamento { get; set; }
    public DateTime DataCadastro { get; set; }
    public DateOnly? DataPagamento { get; set; }
    public TimeOnly? HoraPagamento { get; set; }
    public DateOnly? DataVencimento { get; set; }
    /// <summary>
    /// Reference month and year are plain nullable ints, and no range such as 1 to 12 is enforced
    /// here.
    /// </summary>
    public int? MesRef { get; set; }
    public int? AnoRef { get; set; }
    public bool Pago { get; set; }
    public bool Excluido { get; set; }

    public DateOnly? PeriodoInicio { get; set; }
    public DateOnly? PeriodoFim { get; set; }

    public int? CategoriaPagamentoId { get; set; }
    public virtual CategoriaPagamento? CategoriaPagamento { get; set; }

    public int? FornecedorId { get; set; }
    public virtual Fornecedor? Fornecedor { get; set; }

    public int? ContaOrigemId { get; set; }
    public virtual Conta? ContaOrigem { get; set; }

    /// <summary>
    /// Starts as null despite its non-nullable type, because null! only silences the compiler, so
    /// callers must set it.
    /// </summary>
    public string Descricao { get; set; } = null!;

    public int? UsuarioId { get; set; }
    public virtual Usuario? Usuario { get; set; }
}
