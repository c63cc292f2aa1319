/*
 * Account kinds: Banco (0, the default) or CaixaLocal (1).
 */
namespace ElleTra.Domain.Enums;

public enum TipoConta
{
    Banco = 0,
    CaixaLocal = 1
}
