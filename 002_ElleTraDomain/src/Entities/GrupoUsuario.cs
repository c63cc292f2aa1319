/*
 * Names a user group, its permission strings and its member users.
 */
namespace ElleTra.Domain.Entities;

public class GrupoUsuario
{
    public int Id { get; set; }
    public string Nome { get; set; }
    public string[] Permissoes { get; set; }

    public virtual ICollection<Usuario> Usuarios { get; } = [];
}
