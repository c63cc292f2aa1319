/*
 * Filter record for a recebimentos report, carrying dates and optional sets of origins, caixas,
 * situations and payment modes.
 */
using ElleTra.Application.Models.DTOs;
using ElleTra.Domain.Enums;

namespace ElleTra.Application.Models.Requests;

/// <summary>
/// Every parameter but data1 defaults to null, so callers may pass only data1, which is nullable
/// but has no default.
/// </summary>
public record RelatorioRecebimentosRequest(DateOnly? data1, DateOnly? data2 = null,
                                           IEnumerable<OrigemRecebimento>? origens = null,
                                           IEnumerable<ContaDto>? caixasSelecionados = null,
                                           IEnumerable<SituacaoRecebimento>? situacoes = null,
                                           IEnumerable<ModoPagamento>? modosPagamentos = null);
