/*
 * Declares consortium calls with no read by id, so ConsorcioPage finds the record being edited in
 * ObterTodosAsync's list.
 */
using ElleTra.Application.Features;
using ElleTra.Application.Models;
using ElleTra.Application.Models.DTOs;
using ElleTra.Shared.Wrapper;

namespace ElleTra.Infra.Client.Managers.Consorcios;

/// <summary>
/// Consortia: paged list, full list, save and delete.
/// </summary>
public interface IConsorcioManager : IManager
{
    Task<IResponse<ListaPaginada<ConsorcioDto>>> ObterPaginadosAsync(BasePagedQuery query);
    Task<IResponse<List<ConsorcioDto>>> ObterTodosAsync();
    Task<IResponse<int>> SalvarAsync(ConsorcioDto model);
    Task<IResponse> ExcluirAsync(int id);
}
