/*
 * Only a Problemas list, starting empty; no entries means nothing was recorded.
 */
namespace ElleTra.Application.Models.DTOs;

public class RetornoEmissaoFaturasDto
{
    public List<string> Problemas { get; set; } = new();
}
