/*
 * Relative API paths under api/consorcios; ObterTodos and Salvar share one string.
 */
namespace ElleTra.Infra.Shared.Routes
{
    public static class ConsorcioRoutes
    {
        public const string Paginados = "api/consorcios/paginados";
        public const string ObterTodos = "api/consorcios";
        public const string Salvar = "api/consorcios";
        public const string Excluir = "api/consorcios/{id}";
    }
}
