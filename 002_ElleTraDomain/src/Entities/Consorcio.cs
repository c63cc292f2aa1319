/*
 * Records a consortium's CNPJ, address and legal representative details. Its installations are
 * hidden from JSON, while its contracts are not.
 */
using System.Text.Json.Serialization;
using ElleTra.Domain.Common;

namespace ElleTra.Domain.Entities;

public class Consorcio : BaseEntity
{
    public string Nome { get; set; }
    public string Cnpj { get; set; }
    public string CpfRepresentante { get; set; }
    public string NomeRepresentante { get; set; }
    public string RgRepresentante { get; set; }
    public string EndRepresentante { get; set; }
    public string EndLogradouro { get; set; }
    public string EndNumero { get; set; }
    public string EndComplemento { get; set; }
    public string EndMunicipio { get; set; }
    public string EndUF { get; set; }
    public string EndCep { get; set; }

    [JsonIgnore]
    public virtual ICollection<Instalacao> Instalacoes { get; } = [];

    /// <summary>
    /// Settable list that starts empty. Each Contrato requires a ConsorcioId, so every contract
    /// points to one consortium.
    /// </summary>
    public ICollection<Contrato> Contratos { get; set; } = new List<Contrato>();

}
