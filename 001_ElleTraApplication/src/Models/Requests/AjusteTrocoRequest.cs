/*
 * Immutable positional record holding an amount, two caixa ids and a TipoAjusteTroco value.
 */
namespace ElleTra.Application.Models.Requests;

public record AjusteTrocoRequest(decimal Valor, int CaixaId,int CaixaEscolhidoId, TipoAjusteTroco TipoAjusteTroco);
