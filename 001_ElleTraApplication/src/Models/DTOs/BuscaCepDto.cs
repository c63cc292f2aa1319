/*
 * Holds one CEP lookup result: the postal code, street and neighbourhood, plus the id and name of
 * both its state and its municipality.
 */
namespace ElleTra.Application.Models.DTOs;
public class BuscaCepDto
{
    public int Id { get; set; }
    public int UfId { get; set; }
    public string UfNome { get; set; }
    public int MunicipioId { get; set; }
    public string MunicipioNome { get; set; }
    public string NumeroCep { get; set; }
    public string Logradouro { get; set; }
    public string Bairro { get; set; }
}
