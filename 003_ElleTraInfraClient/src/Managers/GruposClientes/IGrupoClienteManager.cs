/*
 * Inherits only IManager, not IBaseManager, so it declares all five calls itself and has no
 * throwing defaults.
 */
using ElleTra.Application.Features;
using ElleTra.Application.Models;
using ElleTra.Application.Models.DTOs;
using ElleTra.Shared.Wrapper;

namespace ElleTra.Infra.Client.Managers.GruposClientes;

/// <summary>
/// Customer groups.
/// </summary>
public interface IGrupoClienteManager : IManager
{
    Task<IResponse<GrupoClienteDto>> ObterAsync(int id);
    Task<IResponse<ListaPaginada<GrupoClienteDto>>> ObterPaginadosAsync(BasePagedQuery query);
    Task<IResponse<List<GrupoClienteDto>>> ObterTodosAsync();
    Task<IResponse<int>> SalvarAsync(GrupoClienteDto model);
    Task<IResponse> ExcluirAsync(int id);
}
