namespace ElleTra.Application.Models.Requests.PagPix;

/// <summary>
/// Registers a webhook URL on a Pix key, under the billing wallet inherited from the base request.
/// </summary>
public class AdicionarWebhookRequest : PagPixBaseRequest
{
    public string Chave { get; set; } //Chave pix (Ex.: e-mail, CPF, telefone, EVP)
    public string WebhookURL { get; set; } //URl que será cadastrada para receber as notificações via Webhook.
}
