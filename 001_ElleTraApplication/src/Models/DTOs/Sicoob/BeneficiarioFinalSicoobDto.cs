/*
 * Two nullable strings, NumeroCpfCnpj and Nome, with no defaults.
 */
namespace ElleTra.Application.Models.DTOs.Sicoob;

public class BeneficiarioFinalSicoobDto
{
    public string? NumeroCpfCnpj { get; set; }
    public string? Nome { get; set; }
}
