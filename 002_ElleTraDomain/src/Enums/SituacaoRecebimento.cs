/*
 * Receipt situations numbered 1 to 4; no member has value 0.
 */
namespace ElleTra.Domain.Enums;

public enum SituacaoRecebimento
{
    EmAberto = 1,
    Vencida = 2,
    Cancelada = 3,
    Liquidada = 4
}
