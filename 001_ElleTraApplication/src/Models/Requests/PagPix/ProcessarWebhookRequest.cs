/*
 * Carries only a TxId and does not derive from PagPixBaseRequest.
 */
namespace ElleTra.Application.Models.Requests.PagPix;

public class ProcessarWebhookRequest
{
    public string TxId { get; set; }
}
