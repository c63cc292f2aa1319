/*
 * Minimal Id and Nome pair; Nome starts null until set.
 */
namespace ElleTra.Application.Models.DTOs;
public class GrupoClienteDto
{
    public int Id { get; set; }
    public string Nome { get; set; } = null!;
}
