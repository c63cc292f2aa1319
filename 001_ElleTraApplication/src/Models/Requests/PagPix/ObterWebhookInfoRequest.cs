namespace ElleTra.Application.Models.Requests.PagPix;

/// <summary>
/// Reads the webhook settings registered on one Pix key.
/// </summary>
public class ObterWebhookInfoRequest : PagPixBaseRequest
{
    public string Chave { get; set; } //string//Chave do Pix que será usada para obter informações sobre webhook cadastrado nela.
}
