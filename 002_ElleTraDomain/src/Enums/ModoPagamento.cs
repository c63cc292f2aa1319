/*
 * Payment modes numbered 0 to 4; Especie is the unset default.
 */
namespace ElleTra.Domain.Enums;

public enum ModoPagamento
{
    Especie,
    CartaoCredito,
    CartaoDebito,
    Pix,
    Boleto
}
