/*
 * Describes a bank by name, site and numeric code, with an optional logo file referenced by id.
 */
using System.Text.Json.Serialization;

namespace ElleTra.Domain.Entities;

public class Banco
{
    public int Id { get; set; }

    public string Nome { get; set; }

    public string Site { get; set; }

    public int Codigo { get; set; }

    public bool Excluido { get; set; } = false;

    public virtual int? LogoBancoId { get; set; }
    public virtual Arquivo? LogoBanco { get; set; }

    /// <summary>
    /// Skipped in JSON, so serialized banks carry no wallet or account lists.
    /// </summary>
    [JsonIgnore]
    public virtual ICollection<CarteiraCobranca> CarteirasCobranca { get; } = [];

    [JsonIgnore]
    public virtual ICollection<Conta> Contas { get; } = [];
}
