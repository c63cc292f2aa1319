/*
 * Declares RecebimentoDto access: a listing paged by BasePagedQuery and a report built from a
 * RelatorioRecebimentosRequest.
 */
using ElleTra.Application.Features;
using ElleTra.Application.Models;
using ElleTra.Application.Models.DTOs;
using ElleTra.Application.Models.Requests;
using ElleTra.Shared.Wrapper;

namespace ElleTra.Infra.Client.Managers.Recebimentos;

public interface IRecebimentoManager : IManager
{
    Task<IResponse<ListaPaginada<RecebimentoDto>>> ObterPaginadosAsync(BasePagedQuery query);
    /// <summary>
    /// Returns the report as raw bytes inside IResponse.
    /// </summary>
    Task<IResponse<byte[]>> GerarRelatorioRecebimentosAsync(RelatorioRecebimentosRequest query);
}
