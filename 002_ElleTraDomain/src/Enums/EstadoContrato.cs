/*
 * Contract states numbered from 1, so an unset value 0 matches none.
 */
namespace ElleTra.Domain.Enums;

public enum EstadoContrato
{
    Ativo = 1,
    Inativo = 2,
    Cancelado = 3
}
