/*
 * Names the origin and destination ids, an amount, and an optional description that defaults to
 * null.
 */
namespace ElleTra.Application.Models.Requests;

public record TransferenciaRequest(int CaixaOrigemId, int CaixaDestinoId, decimal Valor, string? Descricao = null);
