/*
 * Invoice send statuses numbered 1 to 3; an unset value 0 matches none.
 */
namespace ElleTra.Domain.Enums;

public enum StatusEnvioFatura
{
    Pendente = 1,
    Enviado = 2,
    Erro = 3
}
