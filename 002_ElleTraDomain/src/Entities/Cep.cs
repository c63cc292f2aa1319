/*
 * Maps one postal code to its street, bairro, municipality and state. MunicipioId and UfId are
 * required, and clients and installations link back to it.
 */
namespace ElleTra.Domain.Entities;

public class Cep
{
    public int Id { get; set; }
    public string NumeroCep { get; set; }
    public string Logradouro { get; set; }
    public string LogradouroComplemento { get; set; }
    public string Bairro { get; set; }

    public int MunicipioId { get; set; }
    public int UfId { get; set; }

    public virtual Municipio Municipio { get; set; }
    public virtual Uf Uf { get; set; }
    public virtual ICollection<Cliente> Clientes { get; } = [];
    public virtual ICollection<Instalacao> Instalacoes { get; } = [];
}
