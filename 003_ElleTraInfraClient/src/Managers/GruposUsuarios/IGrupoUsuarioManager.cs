/*
 * Like the customer groups, it inherits only IManager and declares all five calls itself, so none
 * of them throws a default NotSupportedException.
 */
using ElleTra.Application.Features;
using ElleTra.Application.Models;
using ElleTra.Application.Models.DTOs;
using ElleTra.Shared.Wrapper;

namespace ElleTra.Infra.Client.Managers.GruposUsuarios;

/// <summary>
/// User groups.
/// </summary>
public interface IGrupoUsuarioManager : IManager
{
    Task<IResponse> ExcluirAsync(int id);
    Task<IResponse<GrupoUsuarioDto>> ObterAsync(int id);
    Task<IResponse<ListaPaginada<GrupoUsuarioDto>>> ObterPaginadosAsync(BasePagedQuery query);
    Task<IResponse<List<GrupoUsuarioDto>>> ObterTodosAsync();
    Task<IResponse<int>> SalvarAsync(GrupoUsuarioDto model);
}
