/*
 * Contract kinds: Instalacao (0, the default) or CompensacaoEnergetica (1).
 */
namespace ElleTra.Domain.Enums;

public enum TipoContrato
{
    Instalacao = 0,
    CompensacaoEnergetica = 1
}
