/*
 * Receipt origins numbered 1 to 3; ToStringF renders them as text.
 */
namespace ElleTra.Domain.Enums;

public enum OrigemRecebimento
{
    EnergiaInjetada = 1,
    ProjetoExecucaoUsinaSolar = 2,
    Outros = 3
}
