/*
 * Describes a supplier's names, tax ids and contacts. Its supplier groups and payments are lists
 * that start empty.
 */
using ElleTra.Domain.Common;

namespace ElleTra.Domain.Entities;

public class Fornecedor : BaseEntity
{
    public string Nome { get; set; }
    public string RazaoSocial { get; set; }
    public string CpfCnpj { get; set; }
    public string InscricaoEstadual { get; set; }
    public string InscricaoMunicipal { get; set; }
    public string TelefoneCelular { get; set; }
    public string TelefoneFixo { get; set; }
    public string Email { get; set; }
    /// <summary>
    /// Many-to-many with GrupoFornecedor, which lists its suppliers in turn.
    /// </summary>
    public List<GrupoFornecedor> GruposFornecedores { get; set; } = [];
    public virtual List<Pagamento> Pagamentos { get; set; } = [];
}
