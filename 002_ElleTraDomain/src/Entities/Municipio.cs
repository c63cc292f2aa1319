/*
 * Municipality entity tied to one Uf via UfId. Its client, CEP and installation collections start
 * empty and are skipped during JSON serialization.
 */
using System.Text.Json.Serialization;

namespace ElleTra.Domain.Entities;

public class Municipio
{
    public int Id { get; set; }
    public string Nome { get; set; }

    public int UfId { get; set; }
    public bool Excluido { get; set; }

    public virtual Uf Uf { get; set; }

    [JsonIgnore]
    public virtual ICollection<Cliente> Clientes { get; } = [];

    [JsonIgnore]
    public virtual ICollection<Cep> Ceps { get; } = [];

    [JsonIgnore]
    public virtual ICollection<Instalacao> Instalacoes { get; } = [];
}
