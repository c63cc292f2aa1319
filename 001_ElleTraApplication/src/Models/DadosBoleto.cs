#nullable disable
using ElleTra.Application.Models.DTOs;

namespace ElleTra.Application.Models
{
    /// <summary>
    /// Data for one printed slip. Every value is a string that is already formatted, so dates,
    /// documents and amounts must be formatted before they are set here. Nullable checks are
    /// disabled, so any property may be null. The row limits and column orders described for the
    /// item tables are not enforced by this class. Whoever fills it must keep them, or the printed
    /// tables will not line up.
    /// </summary>
    public class DadosBoleto
    {

        #region Informações do Cabeçalho

        /// <summary>
        /// Logo da empresa a ser exibido no cabeçalho do boleto.
        /// Tamanho deve ser 55x65
        /// </summary>
        public string LogoEmpresa { get; set; }

        /// <summary>
        /// Nome de fantasia da empresa.
        /// </summary>
        public string NomeEmpresa { get; set; }

        /// <summary>
        /// Razão social da empresa. Será exibido no rodapé
        /// </summary>
        public string RazaoSocial { get; set; }

        /// <summary>
        /// CNPJ de empresa. Será exibido no rodapé
        /// </summary>
        public string CnpjEmpresa { get; set; }

        /// <summary>
        /// Site da empresa. Será exibido no rodapé
        /// </summary>
        public string SiteEmpresa { get; set; }

        /// <summary>
        /// Data de emissão do documento.
        /// Formatação esperada: dd/mm/aaaa
        /// </summary>
        public string DataEmissao { get; set; }

        /// <summary>
        /// ID da fatura que deu origem ao boleto.
        /// Se a fatura não existir deixar em branco. 
        /// </summary>
        public string IdFatura { get; set; }

        /// <summary>
        /// Data de vencimento do boleto
        /// Formatação esperada: dd/mm/aaaa
        /// </summary>
        public string Vencimento { get; set; }

        /// <summary>
        /// Número da instalação para qual o boleto pertence.
        /// </summary>
        public string NumeroInstalacao { get; set; }

        /// <summary>
        /// Nome do cliente como consta no seu cadastro. (Razão social das Empresas)
        /// </summary>
        public string NomeCliente { get; set; }

        /// <summary>
        /// Numero único do cliente no sistema.
        /// </summary>
        public string NumeroCliente { get; set; }

        /// <summary>
        /// Descrição do tipo do ponto de consumo da instalação.
        /// Ex: Ponto de recebimento
        /// </summary>
        public string TipoInstalacao { get; set; }

        /// <summary>
        /// CPF ou CNPJ do cliente
        /// Formatação esperada caso seja CPF: ***.***.***.**
        /// Formatação esperada caso seja CNPJ: **.***.***/****-**
        /// </summary>
        public string CpfCnpjCliente { get; set; }

        /// <summary>
        /// Endereço de cobrança do cliente
        /// </summary>
        public string EndLogradouroCliente { get; set; }

        /// <summary>
        /// The remaining parts of the billing address, after EndLogradouroCliente. No format is
        /// checked here, so number, UF and CEP are printed exactly as supplied.
        /// </summary>
        public string EndNumeroCliente { get; set; }

        public string EndComplementoCliente { get; set; }

        public string EndBairroCliente { get; set; }

        public string EndMunicipioCliente { get; set; }

        public string EndUfCliente { get; set; }

        public string EndCepCliente { get; set; }


        #endregion

        #region Informações do Meio

        /// <summary>
        /// Mês de referência da fatura no formato 9999-99.
        /// </summary>
        public string MesReferencia { get; set; }

        /// <summary>
        /// Tabela de ítens de crédito. Colocar até 11 linhas.
        /// Cada linha deve conter 6 valores na seguinte ordem: Código _ Descrição _ Valor unitário _ Ref / Quant _ Valor _ Observações
        /// </summary>
        public string[][] Itens1 { get; set; }

        /// <summary>
        /// Tabela de ítens de energia. Colocar até 11 linhas.
        /// Cada linha deve conter 5 valores na seguinte ordem: Código _ Descrição _ Valor unitário _ Quant _ Valor
        /// </summary>
        public string[][] Itens2 { get; set; }

        public string[][] Itens3 { get; set; }

        /// <summary>
        /// Totais da fatura
        /// O vetor deve conter 3 valores na seguinte ordem: Total Créditos _ Total Débitos _ Valor Total
        /// </summary>
        public string[] ItensTotal { get; set; }
        #endregion

        #region Informações do rodapé

        /// <summary>
        /// Linha digitável do boleto
        /// </summary>
        public string LinhaDigitavel { get; set; }

        /// <summary>
        /// Código de barras do boleto.
        /// </summary>
        public string CodigoBarras { get; set; }

        /// <summary>
        /// Gráfico no formato de StackedBarChartDataModel, seralizado para JSON e comprimido em base64.
        /// </summary>
        public string Grafico { get; set; }


        #endregion
    }
}
