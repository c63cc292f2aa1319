/*
 * Relative API paths under api/contas, with the caixas operations nested under api/contas/caixas.
 */
namespace ElleTra.Infra.Shared.Routes
{
    public static class ContaRoutes
    {
        public const string ObterContasPaginadas = "api/contas/paginadas";
        public const string ObterCaixasPaginados = "api/contas/caixas/paginados";
        /// <summary>
        /// ObterContas and Salvar share one string, as do Obter and Excluir, so the path alone does
        /// not separate them.
        /// </summary>
        public const string ObterContas = "api/contas";
        public const string ObterCaixas = "api/contas/caixas";
        public const string Obter = "api/contas/{id}";
        public const string Salvar = "api/contas";
        public const string Excluir = "api/contas/{id}";
        public const string AbrirCaixa = "api/contas/caixas/abrir";
        public const string FecharCaixa = "api/contas/caixas/fechar";
        public const string AjustarTroco = "api/contas/caixas/ajustar-troco";
        public const string Sangria = "api/contas/caixas/sangria";
        /// <summary>
        /// Sits directly under api/contas, not under caixas.
        /// </summary>
        public const string Tranferencia = "api/contas/transferencia";
    }
}
