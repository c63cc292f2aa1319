/*
 * Relative API paths under api/titulos; only the path ending in {nossoNumero} carries a
 * placeholder.
 */
namespace ElleTra.Infra.Shared.Routes
{
    public static class TitulosRoutes
    {
        public const string ObterPaginados = "api/titulos/paginados";
        public const string GerarFaturamentoPorProspecto = "api/titulos/faturamento-prospecto";
        public const string ImprimirTitulos = "api/titulos/imprimir";
        /// <summary>
        /// Extends the ImprimirTitulos path with a nao-impressos segment.
        /// </summary>
        public const string ImprimirTitulosNaoImpressos = "api/titulos/imprimir/nao-impressos";
        public const string MarcarFaturasComoImpressas = "api/titulos/marcar-impressos";
        /// <summary>
        /// EnviarTitulos ends in enviar-lote and EnviarTitulo in enviar; the two differ only in
        /// that last segment.
        /// </summary>
        public const string EnviarTitulos = "api/titulos/enviar-lote";
        public const string EnviarTitulo = "api/titulos/enviar";
        public const string EmitirFatura = "api/titulos/emitir";
        public const string BaixarTitulo = "api/titulos/baixar";
        public const string AlterarVencimentoFatura = "api/titulos/alterar-vencimento";
        public const string AtribuirContrato = "api/titulos/atribuir-contrato";
        public const string ConsultarBoletoSicoob = "api/titulos/sicoob/{nossoNumero}";
        public const string ConsultarBoletosPagador = "api/titulos/pagador";
    }
}
