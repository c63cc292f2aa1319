/*
 * Payer block of BoletoSicoobDto; EnviarBoletosHandler sets Endereco, Cidade, Cep and Uf from the
 * título after mapping.
 */
namespace ElleTra.Application.Models.DTOs.Sicoob;

public class PagadorSicoobDto
{
    public string NumeroCpfCnpj { get; set; }
    public string Nome { get; set; }
    public string Endereco { get; set; }
    public string Bairro { get; set; }
    public string Cidade { get; set; }
    public string Cep { get; set; }
    public string Uf { get; set; }
    public string Email { get; set; }
}
