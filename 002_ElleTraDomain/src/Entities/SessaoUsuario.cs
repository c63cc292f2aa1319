/*
 * User session that inherits Id and Excluido from BaseEntity and holds a token, Guid, host and
 * validity window. Ativa starts true.
 */
using ElleTra.Domain.Common;

namespace ElleTra.Domain.Entities;

public class SessaoUsuario : BaseEntity
{
    public int UsuarioId { get; set; }
    public virtual Usuario? Usuario { get; set; }
    public string? Token { get; set; }
    public Guid Guid { get; set; }
    public DateTime DataInicio { get; set; }
    public DateTime DataExpiracao { get; set; }
    public string? Host { get; set; }
    public bool Ativa { get; set; } = true;
}
