/*
 * Aumentar is 0, so a TipoAjusteTroco left at its default means Aumentar; Diminuir is 1.
 */
namespace ElleTra.Application.Models.Requests;

public enum TipoAjusteTroco
{
    Aumentar,
    Diminuir
}
