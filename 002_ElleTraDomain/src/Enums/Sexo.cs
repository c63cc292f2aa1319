/*
 * Sex values; NaoInformado is zero, so unset values read as it.
 */
namespace ElleTra.Domain.Enums;

public enum Sexo
{
    NaoInformado,
    Masculino,
    Feminino
}
