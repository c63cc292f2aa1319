namespace ElleTra.Application.Models.DTOs;

public enum TipoProspeccao
{
    Todos,
    Grupo,
    Cliente,
    Instalacao
}
