/*
 * A single relative API path, api/webhooks/pix.
 */
namespace ElleTra.Infra.Shared.Routes
{
    public static class WebhooksRoutes
    {
        public const string PixWebhook = "api/webhooks/pix";
    }
}
