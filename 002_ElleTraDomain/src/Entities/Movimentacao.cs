/*
 * Records a money movement between accounts with an amount, time, type, user and optional receipt.
 */
using ElleTra.Domain.Enums;

namespace ElleTra.Domain.Entities;

public class Movimentacao
{
    /// <summary>
    /// Format templates in which {0} takes the amount. For example, DESC_TRANFERENCIA with 150, A
    /// and B reads R$150 do caixa A para o caixa B.
    /// </summary>
    public const string DESC_TRANFERENCIA = "Tranferência de R${0} do caixa {1} para o caixa {2}";
    public const string DESC_DOACAO_ASSOCIADO = "Recebida doação de R${0} do devoto {1}";
    public const string DESC_DOACAO_COLETA = "Entrada de coleta de missa de R${0} da missa {1}";
    public int Id { get; set; }
    public string Descricao { get; set; }
    /// <summary>
    /// Both account ids are nullable, so a movement can have only an origin or only a destination.
    /// </summary>
    public int? ContaOrigemId { get; set; }
    public int? ContaDestinoId { get; set; }
    public decimal Valor { get; set; }
    public DateTime DataHora { get; set; }
    public int? UsuarioId { get; set; }
    public TipoMovimentacao TipoMovimentacao { get; set; }
    public int? RecebimentoId { get; set; }
    public virtual Conta? ContaOrigem { get; set; }
    public virtual Conta? ContaDestino { get; set; }
    public virtual Recebimento? Recebimento { get; set; }
    public virtual Usuario? Usuario { get; set; }
}
