/*
 * Names a supplier group with notes and its suppliers, which start empty.
 */
using ElleTra.Domain.Common;

namespace ElleTra.Domain.Entities;

public class GrupoFornecedor : BaseEntity
{
    public string Nome { get; set; }
    public string Observacoes { get; set; }
    public List<Fornecedor> Fornecedores { get; set; } = [];
}
