/*
 * Join row that pairs one supplier with one supplier group by both ids.
 */
namespace ElleTra.Domain.Entities;

public class FornecedorGrupoFornecedor
{
    public int FornecedorId { get; set; }
    public virtual Fornecedor Fornecedor { get; set; }
    public int GrupoFornecedorId { get; set; }
    public virtual GrupoFornecedor GrupoFornecedor { get; set; }
}
