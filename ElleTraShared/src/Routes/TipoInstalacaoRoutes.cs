/*
 * Relative API paths under api/tipos-instalacao; Obter and Excluir share one string, as do
 * ObterTodos and Salvar.
 */
namespace ElleTra.Infra.Shared.Routes
{
    public static class TipoInstalacaoRoutes
    {
        public const string Obter = "api/tipos-instalacao/{id}";
        public const string ObterTodos = "api/tipos-instalacao";
        public const string Salvar = "api/tipos-instalacao";
        public const string ObterPaginados = "api/tipos-instalacao/paginados";
        public const string Excluir = "api/tipos-instalacao/{id}";
    }
}
