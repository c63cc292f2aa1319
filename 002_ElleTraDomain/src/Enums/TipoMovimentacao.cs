/*
 * Movement kinds numbered 0 to 3 in declaration order, with Entrada first.
 */
namespace ElleTra.Domain.Enums;

public enum TipoMovimentacao
{
    Entrada,
    Saida,
    Tranferencia,
    AjustesCC
}
