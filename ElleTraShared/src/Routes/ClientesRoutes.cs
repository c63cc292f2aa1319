/*
 * Relative API paths under api/clientes, with contract and installation lookups nested beneath it.
 */
namespace ElleTra.Infra.Shared.Routes
{
    public static class ClientesRoutes
    {
        public const string ObterPaginados = "api/clientes/paginados";
        public const string ObterContratosPaginados = "api/clientes/contratos/paginados";
        /// <summary>
        /// Unlike Excluir, this path adds an add-edit segment after {id}.
        /// </summary>
        public const string Obter = "api/clientes/{id}/add-edit";
        public const string ObterAssociadosComFiltro = "api/clientes/selecao";
        public const string Save = "api/clientes";
        public const string ObterInstalacoes = "api/clientes/{id}/instalacoes";
        /// <summary>
        /// Extends the ObterInstalacoes path with a sem-contrato segment; both take the same {id}.
        /// </summary>
        public const string ObterInstalacoesSemContrato = "api/clientes/{id}/instalacoes/sem-contrato";
        public const string Excluir = "api/clientes/{id}";
    }
}
