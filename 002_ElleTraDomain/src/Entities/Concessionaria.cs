/*
 * Identifies a utility company by CNPJ, legal name and trade name. Its installations are left out
 * of JSON.
 */
using System.Text.Json.Serialization;
using ElleTra.Domain.Common;

namespace ElleTra.Domain.Entities;

public class Concessionaria : BaseEntity
{
    public string Cnpj { get; set; }
    public string RazaoSocial { get; set; }
    public string NomeFantasia { get; set; }

    [JsonIgnore]
    public virtual ICollection<Instalacao> Instalacoes { get; } = [];
}
