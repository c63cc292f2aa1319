/*
 * Relative API paths under api/bancos; ObterTodos and Save share one string, as do ObterPorId and
 * Excluir.
 */
namespace ElleTra.Infra.Shared.Routes
{
    public static class BancosRoutes
    {
        public const string Paginados = "api/bancos/paginados";
        public const string ObterTodos = "api/bancos";
        public const string ObterPorId = "api/bancos/{id}";
        public const string Save = "api/bancos";
        public const string Excluir = "api/bancos/{id}";
    }
}
