/*
 * Flat, print-ready snapshot of one titulo that sits in the Titulos list of ImpressaoTitulosDto.
 * Dates, readings and several figures are pre-formatted strings while money amounts stay decimal,
 * so formatting has to happen before values are placed here. It carries no logic of its own.
 */
namespace ElleTra.Application.Models.DTOs;

public class TituloImpressaoDto
{
    public int Id { get; set; }
    /// <summary>
    /// Dates are held as strings, so no date ordering or arithmetic is possible on this type.
    /// </summary>
    public string DataVencimento { get; set; } = null!;
    public string DataEmissao { get; set; } = null!;
    public string NumFatura { get; set; } = null!;
    public decimal ValorKwh { get; set; }
    public decimal ValorKwhConcessionaria { get; set; }
    public decimal ValorTotal { get; set; }
    public decimal SubTotal { get; set; }
    public string MesReferencia { get; set; } = null!;
    /// <summary>
    /// ConsumoTotal and ConsumoConcessionaria are text, while their Valor companions are decimals
    /// that are set separately.
    /// </summary>
    public string ConsumoTotal { get; set; } = null!;
    public decimal ValorConsumoTotal { get; set; }
    public string ConsumoConcessionaria { get; set; } = null!;
    public decimal ValorConsumoConcessionaria { get; set; }
    public string Injetado { get; set; } = null!;
    public string NomePagador { get; set; } = null!;
    public string EndLogradouroCliente { get; set; } = null!;
    public string EndBairroCliente { get; set; } = null!;
    public string EndMunicipioUfCliente { get; set; } = null!;
    public string EndCepCliente { get; set; } = null!;
    public string CpfCnpjCliente { get; set; } = null!;
    public string NumInstalacao { get; set; } = null!;
    public string NumCliente { get; set; } = null!;
    public string TipoInstalacao { get; set; } = null!;
    /// <summary>
    /// Desconto is text and DescontoValor the decimal amount; nothing here derives one from the
    /// other.
    /// </summary>
    public string Desconto { get; set; } = null!;
    public decimal DescontoValor { get; set; }
    public decimal ValorSemDesconto { get; set; }
    /// <summary>
    /// Typed as object, so any shape can be assigned and consumers cannot rely on a fixed structure
    /// at compile time.
    /// </summary>
    public object DadosGrafico { get; set; } = null!;
    public string NomeEmpresa { get; set; } = null!;
    public string CnpjEmpresa { get; set; } = null!;
    public string Logo { get; set; } = null!;
    public string Mensagem { get; set; } = null!;
    public string DataLeituraAnterior { get; set; } = null!;
    public string LeituraAnterior { get; set; } = null!;
    public string DataLeituraAtual { get; set; } = null!;
    public string LeituraAtual { get; set; } = null!;
    public string DataProximaLeitura { get; set; } = null!;
    public string Instrucao1 { get; set; } = null!;
    public string Instrucao2 { get; set; } = null!;
    public string Instrucao3 { get; set; } = null!;
    public string Instrucao4 { get; set; } = null!;
    public string CodigoBarras { get; set; } = null!;
    public string LinhaDigitavel { get; set; } = null!;
    public bool Importado { get; set; }
}
