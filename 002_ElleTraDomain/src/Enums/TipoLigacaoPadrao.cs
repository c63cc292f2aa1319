/*
 * Supply connection types; Monofasico is 0, and ToFormatedString covers all three.
 */
namespace ElleTra.Domain.Enums;

public enum TipoLigacaoPadrao
{
    Monofasico,
    Bifasico,
    Trifasico
}
