/*
 * Marital status values, numbered 0 to 4 in declaration order.
 */
namespace ElleTra.Domain.Enums;

public enum EstadoCivil
{
    Solteiro,
    Casado,
    Separado,
    Divorciado,
    Viuvo
}
