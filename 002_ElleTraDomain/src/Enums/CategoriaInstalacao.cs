/*
 * Installation categories; Residencial is the zero default for unset values.
 */
namespace ElleTra.Domain.Enums;

public enum CategoriaInstalacao
{
    Residencial,
    Comercial,
    Industrial,
    Rural,
    Publica
}
