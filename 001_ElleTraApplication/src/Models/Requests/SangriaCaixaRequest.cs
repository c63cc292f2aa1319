/*
 * Positional record holding an amount, a source caixa id and a destination caixa id.
 */
namespace ElleTra.Application.Models.Requests;

public record SangriaCaixaRequest(decimal Valor, int CaixaId, int CaixaDestinoId);
