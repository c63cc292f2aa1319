/*
 * Relative API paths under api/instalacoes, the usinas ones nested under api/instalacoes/usinas.
 */
namespace ElleTra.Infra.Shared.Routes
{
    public static class InstalacoesRoutes
    {
        /// <summary>
        /// Same string as Excluir, so the path alone does not tell them apart.
        /// </summary>
        public const string Obter = "api/instalacoes/{id}";
        public const string Excluir = "api/instalacoes/{id}";
        public const string Salvar = "api/instalacoes";
        public const string ObterPaginados = "api/instalacoes/paginadas";
        public const string ObterPropectoFaturas = "api/instalacoes/prospecto-faturas";
        /// <summary>
        /// The only path here keyed by {usinaId}; SalvarConsumidoras is the same path without that
        /// segment.
        /// </summary>
        public const string ObterConsumidoras = "api/instalacoes/usinas/{usinaId}/consumidoras";
        public const string SalvarConsumidoras = "api/instalacoes/usinas/consumidoras";
        public const string ObterUsinasPaginadas = "api/instalacoes/usinas/paginadas";
        public const string ObterConsumidorasDiponiveisPorUsina = "api/instalacoes/usinas/consumidoras-disponiveis";
        /// <summary>
        /// Carries no placeholder segment.
        /// </summary>
        public const string ObterUsinaPorId = "api/instalacoes/usinas/obter";
    }
}
