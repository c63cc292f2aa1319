/*
 * Names a client group, whose clients start as an empty collection.
 */
using ElleTra.Domain.Common;

namespace ElleTra.Domain.Entities;

public class GrupoCliente : BaseEntity
{
    public string Nome { get; set; }

    public virtual ICollection<Cliente> Clientes { get; } = [];
}
