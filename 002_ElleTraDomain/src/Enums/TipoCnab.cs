/*
 * CNAB layout selector: Cnab400 is 0 and the default, Cnab240 is 1.
 */
namespace ElleTra.Domain.Enums;

public enum TipoCnab
{
    Cnab400 = 0,
    Cnab240 = 1
}
