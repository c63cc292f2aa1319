/*
 * A single relative API path, under api/relatorios.
 */
namespace ElleTra.Infra.Shared.Routes
{
    public static class RelatoriosRoutes
    {
        public const string RelatorioInadimplentes = "api/relatorios/inadimplentes";
    }
}
