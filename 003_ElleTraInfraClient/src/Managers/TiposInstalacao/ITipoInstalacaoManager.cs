/*
 * Declares TipoInstalacaoDto operations without IBaseManager: paged and full listings, lookup and
 * delete by int id, and a save taking the whole DTO.
 */
using ElleTra.Application.Models;
using ElleTra.Application.Models.DTOs;
using ElleTra.Shared.Wrapper;

namespace ElleTra.Infra.Client.Managers.TiposInstalacao;

public interface ITipoInstalacaoManager : IManager
{
    Task<IResponse<ListaPaginada<TipoInstalacaoDto>>> TiposInstalacaoPaginadasAsync(
        ElleTra.Application.Features.TiposInstalacao.Queries.TiposInstalacaoPaginadosQuery request);
    Task<IResponse> ExcluirAsync(int id);
    /// <summary>
    /// Returns a bare IResponse, so no saved id comes back.
    /// </summary>
    Task<IResponse> SalvarAsync(TipoInstalacaoDto model);
    Task<IResponse<TipoInstalacaoDto>> ObterAsync(int id);
    Task<IResponse<List<TipoInstalacaoDto>>> ObterTodosAsync();
}
