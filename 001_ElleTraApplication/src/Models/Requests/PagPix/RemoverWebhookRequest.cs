namespace ElleTra.Application.Models.Requests.PagPix;

/// <summary>
/// Removes the webhook registered on the given Pix key.
/// </summary>
public class RemoverWebhookRequest : PagPixBaseRequest
{
    public string Chave { get; set; } //string//Chave do Pix cujo webhook cadastrado será removido.
}
