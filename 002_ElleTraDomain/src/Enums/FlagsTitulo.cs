/*
 * Combinable title status bits, one per power of two. Baixado is the composite of BaixaCedente and
 * BaixaBanco.
 */
namespace ElleTra.Domain.Enums;

[Flags]
public enum FlagsTitulo
{
    Nenhum = 0,

    PedidoBaixa = 1 << 0,   // 1
    BaixaCedente = 1 << 1,   // 2
    BaixaBanco = 1 << 2,   // 4
    Liquidado = 1 << 3,   // 8
    Rejeitado = 1 << 4,   // 16
    Importado = 1 << 5,   // 32
    Vencido = 1 << 6,   // 64

    Baixado = BaixaCedente | BaixaBanco       // 6
}
