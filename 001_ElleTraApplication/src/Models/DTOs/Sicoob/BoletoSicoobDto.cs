/*
 * Boleto shape sent to and returned by IBancoApiService. EnviarBoletosHandler fills it by mapping
 * a título, overwrites the Pagador address fields, and reads CodigoBarras, LinhaDigitavel and
 * NossoNumero back from the answer. Nullable numbers and dates let a field stay unset.
 */
namespace ElleTra.Application.Models.DTOs.Sicoob;

public class BoletoSicoobDto
{
    public int? NossoNumero { get; set; }
    public string SeuNumero { get; set; }
    public string CodigoEspecieDocumento { get; set; }
    public DateOnly? DataEmissao { get; set; }
    public DateOnly? DataVencimento { get; set; }
    public decimal? Valor { get; set; }
    public int? NumeroCliente { get; set; }
    public string NumeroContaCorrente { get; set; }
    public string IdentificacaoBoletoEmpresa { get; set; }
    public PagadorSicoobDto Pagador { get; set; }
    public BeneficiarioFinalSicoobDto BeneficiarioFinal { get; set; }
    public List<string> MensagensInstrucao { get; set; }
    public string SituacaoBoleto { get; set; }
    public string CodigoBarras { get; set; }
    public string LinhaDigitavel { get; set; }
    public List<ItemHistorico> ListaHistorico { get; set; }
}
