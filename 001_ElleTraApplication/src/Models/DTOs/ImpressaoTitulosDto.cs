/*
 * Shared header strings plus a Titulos list of TituloImpressaoDto. The strings start null until
 * set; the list starts empty.
 */
namespace ElleTra.Application.Models.DTOs;

public class ImpressaoTitulosDto
{
    public string LogoB64 { get; set; } = null!;
    public string Frase { get; set; } = null!;
    public string NomeServico { get; set; } = null!;
    public string NomeFantasia { get; set; } = null!;
    public string SolB64 { get; set; } = null!;
    public string Cnpj { get; set; } = null!;
    public string Site { get; set; } = null!;
    public List<TituloImpressaoDto> Titulos { get; set; } = new();
}
