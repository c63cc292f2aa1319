/*
 * Title lifecycle states with explicit values 0 to 8; Criado is the default.
 */
namespace ElleTra.Domain.Enums;

public enum EstadoTitulo
{
    Criado = 0,
    EmAberto = 1,
    Liquidado = 2,
    Baixado = 3,
    Rejeitado = 4,
    Importado = 5,
    Cancelado = 6,
    Outros = 7,
    Expirado = 8
}
