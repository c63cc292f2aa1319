/*
 * Relative API paths under api/contratos; one is keyed by {numeroInstalacao} rather than {id}.
 */
namespace ElleTra.Infra.Shared.Routes
{
    public static class ContratoRoutes
    {
        public const string Obter = "api/contratos/{id}";
        public const string ObterContratoInstalacao = "api/contratos/instalacao/{numeroInstalacao}";
        public const string Salvar = "api/contratos";
    }
}
