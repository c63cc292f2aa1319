/*
 * Adds a location id to the inherited CarteiraCobranca id.
 */
namespace ElleTra.Application.Models.Requests.PagPix;
public class QRCodePixRequest : PagPixBaseRequest
{
    public int LocationId { get; set; }
}
