/*
 * State entity with acronym and name. Its municipality and CEP collections start empty and are
 * excluded from JSON.
 */
using System.Text.Json.Serialization;

namespace ElleTra.Domain.Entities;

public class Uf
{
    public int Id { get; set; }
    public string Sigla { get; set; } = null!;
    public string Nome { get; set; } = null!;
    public bool Excluido { get; set; }

    [JsonIgnore]
    public virtual ICollection<Municipio> Municipios { get; } = [];

    [JsonIgnore]
    public virtual ICollection<Cep> Ceps { get; } = [];
}
