/*
 * Adds a transaction id to the inherited CarteiraCobranca id.
 */
namespace ElleTra.Application.Models.Requests.PagPix;

public class ConsultarCobrancaPixRequest : PagPixBaseRequest
{
    public string TxId { get; set; }
}
