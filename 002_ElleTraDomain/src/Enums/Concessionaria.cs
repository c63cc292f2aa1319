/*
 * Utility companies; Cemig is the sole member, with value 0.
 */
namespace ElleTra.Domain.Enums;

public enum Concessionaria
{
    Cemig
}
