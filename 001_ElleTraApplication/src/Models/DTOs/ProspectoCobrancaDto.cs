/*
 * Reference month and year, a CarteiraCobrancaId and an optional Vencimento, with DadosFaturar
 * starting as an empty list.
 */
namespace ElleTra.Application.Models.DTOs;

public class ProspectoCobrancaDto
{
    public bool ImprimirBoletos { get; set; }
    public int MesRef { get; set; }
    public int AnoRef { get; set; }
    public int CarteiraCobrancaId { get; set; }
    public DateOnly? Vencimento { get; set; }
    public List<ItemPropectoCobrancaDto> DadosFaturar { get; set; } = new();
}
