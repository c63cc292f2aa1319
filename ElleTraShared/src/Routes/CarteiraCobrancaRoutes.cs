/*
 * Relative API paths under api/carteiras-cobranca, each a const string compiled into its callers.
 */
namespace ElleTra.Infra.Shared.Routes
{
    public static class CarteiraCobrancaRoutes
    {
        public const string ObterPaginados = "api/carteiras-cobranca/paginadas";
        /// <summary>
        /// Same string as Salvar, and Obter matches Remover, so the path alone does not tell either
        /// pair apart.
        /// </summary>
        public const string ObterTodos = "api/carteiras-cobranca";
        public const string Obter = "api/carteiras-cobranca/{id}";
        public const string Salvar = "api/carteiras-cobranca";
        public const string Remover = "api/carteiras-cobranca/{id}";
        /// <summary>
        /// The certificate and image paths carry no {id} segment, so no wallet is named in the path
        /// itself.
        /// </summary>
        public const string EditCertificadoEfi = "api/carteiras-cobranca/certificado-efi";
        public const string EditImagenFundoEndBoleto = "api/carteiras-cobranca/imagem-fundo-endereco";
        public const string EditImagenParaUsoCorreios = "api/carteiras-cobranca/imagem-uso-correios";
        public const string EditLogoBoleto = "api/carteiras-cobranca/logo-boleto";
        public const string EditSeloMalaDireta = "api/carteiras-cobranca/selo-mala-direta";
        public const string GetWebhooks = "api/carteiras-cobranca/webhooks/listar";
        public const string ConfigWebhook = "api/carteiras-cobranca/webhooks";
        public const string RemoveWebhook = "api/carteiras-cobranca/webhooks/remover";
    }
}
