/*
 * Relative API paths under api/grupos-clientes; Obter and Excluir share one string, as do
 * ObterTodos and Save.
 */
namespace ElleTra.Infra.Shared.Routes
{
    public static class GruposClientesRoutes
    {
        public const string Obter = "api/grupos-clientes/{id}";
        public const string ObterPaginados = "api/grupos-clientes/paginados";
        public const string ObterTodos = "api/grupos-clientes";
        public const string Save = "api/grupos-clientes";
        public const string Excluir = "api/grupos-clientes/{id}";
    }
}
