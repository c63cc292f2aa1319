namespace ElleTra.Application.Models.Responses.PagPix;

/// <summary>
/// Member names as the Efí Pix API writes them in JSON.
/// </summary>
public class WebhookListResponse
{
    public List<WebhookListItemResponse> webhooks { get; set; } = new();
}

public class WebhookListItemResponse
{
    public string chave { get; set; }
    public string webhookUrl { get; set; }
}
