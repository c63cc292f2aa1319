/*
 * Relative API paths under api/grupos-usuarios; Obter and Remover share one string, as do
 * ObterTodos and Save.
 */
namespace ElleTra.Infra.Shared.Routes
{
    public static class GruposUsuariosRoutes
    {
        public const string Obter = "api/grupos-usuarios/{id}";
        public const string Remover = "api/grupos-usuarios/{id}";
        public const string ObterPaginados = "api/grupos-usuarios/paginados";
        public const string ObterTodos = "api/grupos-usuarios";
        public const string Save = "api/grupos-usuarios";
    }
}
