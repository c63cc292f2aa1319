/*
 * Holds the CarteiraCobranca id that the Pix request subclasses inherit.
 */
namespace ElleTra.Application.Models.Requests.PagPix;

public class PagPixBaseRequest
{
    public int CarteiraCobrancaId { get; set; }
}
