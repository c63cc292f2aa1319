/*
 * Names a payment category that can nest under a parent category through CategoriaPaiId.
 */
using ElleTra.Domain.Common;

namespace ElleTra.Domain.Entities;

public class CategoriaPagamento : BaseEntity
{
    public string Nome { get; set; }
    public int? CategoriaPaiId { get; set; }
    public CategoriaPagamento CategoriaPai { get; set; }

    public virtual List<Pagamento> Pagamentos { get; set; } = [];
}
