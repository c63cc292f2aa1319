/*
 * Incoming receipt record tied optionally to a contract, client, destination account, PIX
 * transaction and user. It owns Titulo and Movimentacao lists that start empty. Amounts, dates and
 * Situacao are stored as given, and nothing here derives one from another.
 */
using ElleTra.Domain.Enums;

namespace ElleTra.Domain.Entities;

public class Recebimento
{
    public int Id { get; set; }
    public decimal Valor { get; set; }
    public decimal DescontoAplicado { get; set; }
    public ModoPagamento ModoPagamento { get; set; }
    /// <summary>
    /// OrigemRecebimento and SituacaoRecebimento have no zero member, so an unset Origem or
    /// Situacao is 0, and ToStringF prints it as "0".
    /// </summary>
    public OrigemRecebimento Origem { get; set; }
    public SituacaoRecebimento Situacao { get; set; }
    public DateTime DataCadastro { get; set; }
    public DateOnly? DataPagamento { get; set; }
    public TimeOnly? HoraPagamento { get; set; }
    public DateOnly? DataVencimento { get; set; }
    public int? MesRef { get; set; }
    public int? AnoRef { get; set; }
    public bool Excluido { get; set; }

    public DateOnly? PeriodoInicio { get; set; }
    public DateOnly? PeriodoFim { get; set; }

    public int? ContratoId { get; set; }
    public virtual Contrato? Contrato { get; set; }

    public int? ClienteId { get; set; }
    public virtual Cliente? Cliente { get; set; }

    public int? CaixaDestinoId { get; set; }
    public virtual Conta? CaixaDestino { get; set; }
    public virtual TransacaoPix? TransacaoPix { get; set; }

    public string Descricao { get; set; } = null!;

    public int? UsuarioId { get; set; }
    public virtual Usuario? Usuario { get; set; }

    public virtual ICollection<Titulo> Titulos { get; } = [];
    public virtual ICollection<Movimentacao> Movimentacoes { get; } = [];
}
