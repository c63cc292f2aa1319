/*
 * Id, Nome and a Permissoes array; the array starts null, not empty.
 */
namespace ElleTra.Application.Models.DTOs;
public class GrupoUsuarioDto
{
    public int Id { get; set; }
    public string Nome { get; set; } = null!;
    public string[] Permissoes { get; set; } = null!;
}
