/*
 * Combinable fee kinds stored as a short, one bit each. SemTaxa is 0, and TaxaEmissaoBoleto |
 * TaxaLiquidacao gives 17, setting bits 0 and 4.
 */
namespace ElleTra.Domain.Enums;

[Flags]
public enum TipoTaxaCobranca : short
{
    SemTaxa = 0,

    TaxaEmissaoBoleto = 1 << 0,  //  0b_0000_0000_0000_0001
    TaxaAlteracaoDados = 1 << 1,  //  0b_0000_0000_0000_0010
    TaxaPedidoBaixa = 1 << 2,  //  0b_0000_0000_0000_0100
    TaxaSegundaVia = 1 << 3,  //  0b_0000_0000_0000_1000
    TaxaLiquidacao = 1 << 4,  //  0b_0000_0000_0001_0000
    TaxaCancelamentoProtesto = 1 << 5,  //  0b_0000_0000_0010_0000
    TaxaManutencaoMensal = 1 << 6,  //  0b_0000_0000_0100_0000
}
