/*
 * Text casing modes numbered 1 to 3; an unset value 0 matches none.
 */
namespace ElleTra.Domain.Enums;

public enum ModoTexto
{
    Normal = 1, Maiusculo = 2, Minusculo = 3
}
