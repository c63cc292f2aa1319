/*
 * Links a Consumidora side and a Geradora side, each by Id and installation number, with a decimal
 * Quota and a Plugada flag. Both side figures may be null.
 */
namespace ElleTra.Application.Models.DTOs;
public class ConsumidoraGeradoraDto
{
    public int Id { get; set; }
    public int ConsumidoraId { get; set; }
    public string ConsumidoraNumInstalacao { get; set; } = null!;
    public int? ConsumidoraMediaConsumo { get; set; }
    public int GeradoraId { get; set; }
    public string GeradoraNumInstalacao { get; set; } = null!;
    public int? GeradoraGeracaoOferecida { get; set; }
    public decimal Quota { get; set; }
    public bool Plugada { get; set; }
}
