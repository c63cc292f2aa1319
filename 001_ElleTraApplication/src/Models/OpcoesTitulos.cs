/*
 * Holds lookup tables that map bank-specific codes to Portuguese display labels for boleto
 * options: document species, fine types, late-interest types, and who issues and who distributes
 * the slip. Keys are the codes and values are the labels.
 */
namespace ElleTra.Application.Models
{
    public static class OpcoesTitulos
    {

        /// <summary>
        /// Species are keyed by letter abbreviations of two or three characters, such as DM for a
        /// mercantile duplicate, and the values are plain labels.
        /// </summary>
        public static Dictionary<string, string> EspeciesSicoob = new Dictionary<string, string>() {
            {"CH", "Cheque"},
            {"DM", "Duplicata Mercantil"},
            {"DMI", "Duplicata Mercantil Indicação"},
            {"DS", "Duplicata de Serviço" },
            {"DSI", "Duplicata Serviço Indicação"},
            {"DR", "Duplicata Rural"},
            {"LC", "Letra de Câmbio"},
            {"NCC", "Nota de Crédito Comercial"},
            {"NCE", "Nota de Crédito Exportação"},
            {"NCI", "Nota de Crédito Industrial"},
            {"NCR", "Nota de Crédito Rural"},
            {"NP", "Nota Promissória"},
            {"NPR", "Nota Promissória Rural"},
            {"TM", "Triplicata Mercantil" },
            {"TS", "Triplicata de Serviço"},
            {"NS", "Nota de Seguro"},
            {"RC", "Recibo"},
            {"FAT", "Fatura"},
            {"ND", "Nota de Débito"},
            {"AP", "Apólice de Seguro"},
            {"ME", "Mensalidade Escolar"},
            {"PC", "Pagamento de Consórcio"},
            {"NF", "Nota Fiscal"},
            {"DD", "Documento de Dívida"},
            {"CC", "Cartão de Crédito"},
            {"BDP", "Boleto Proposta"},
            {"OU", "Outros"},
        };

        /// <summary>
        /// Species are keyed by two-digit strings rather than numbers, so lookups need the leading
        /// zero, as in "01"; each label repeats its code as a prefix.
        /// </summary>
        public static Dictionary<string, string> EspeciesBradesco = new Dictionary<string, string>() {
            {"01", "01-Duplicata"},
            {"02", "02-Nota Promissória"},
            {"03", "03-Nota de Seguro"},
            {"05", "05-Recibo"},
            {"10", "10-Letras de Câmbio"},
            {"11", "11-Nota de Débito"},
            {"12", "12-Duplicata de Serv."},
            {"31", "31-Cartão de Crédito"},
            {"32", "32-Boleto de Proposta"},
            {"33", "33-Depósito e Aporte"},
            {"99", "99-Outros"},

        };

        /// <summary>
        /// Exemption is code 0 here, while the late-interest table below uses 3 for it, so the
        /// codes of the two tables are not interchangeable.
        /// </summary>
        public static Dictionary<int, string> TiposMultaSicoob = new Dictionary<int, string>() {
            { 0, "Isento" },
            { 1, "Valor Fixo" },
            { 2, "Percentual" }
        };

        public static Dictionary<int, string> TiposJurosMoraSicoob = new Dictionary<int, string>() {
            { 1, "Valor por dia" },
            { 2, "Taxa Mensal" },
            { 3, "Isento" }
        };

        /// <summary>
        /// Code 1 means the bank issues the slip and 2 means the client does; the distribution
        /// table that follows uses the same two codes.
        /// </summary>
        public static Dictionary<int, string> IdentificacoesEmissaoBoletoSicoob = new Dictionary<int, string>() {
            { 1, "Banco Emite"},
            { 2, "Cliente Emite"},
        };

        public static Dictionary<int, string> IdentificacoesDistribuicaoBoletoSicoob = new Dictionary<int, string>() {
            { 1, "Banco Distribui"},
            { 2, "Cliente Distribui"},
        };

    }
}
