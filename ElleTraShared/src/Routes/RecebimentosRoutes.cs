/*
 * Two relative API paths under api/recebimentos, neither with a placeholder segment.
 */
namespace ElleTra.Infra.Shared.Routes
{
    public static class RecebimentosRoutes
    {
        public const string Paginados = "api/recebimentos/paginados";
        public const string RelatorioRecebimentos = "api/recebimentos/relatorio";
    }
}
