/*
 * Pairs one ContratoDto with one ClienteDto; both stay null until assigned.
 */
namespace ElleTra.Application.Models.DTOs;

public class ContratoClienteDto
{
    public ContratoDto Contrato { get; set; } = null!;
    public ClienteDto Cliente { get; set; } = null!;
}
