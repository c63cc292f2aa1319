/*
 * Declares the calls for accounts and for cash registers, which are read as separate lists.
 * Register operations cover opening, change adjustment, withdrawal, transfer between accounts and
 * closing.
 */
using ElleTra.Application.Features;
using ElleTra.Application.Models;
using ElleTra.Application.Models.DTOs;
using ElleTra.Application.Models.Requests;
using ElleTra.Shared.Wrapper;

namespace ElleTra.Infra.Client.Managers.Contas;

/// <summary>
/// Accounts and cash registers.
/// </summary>
public interface IContaManager : IManager
{
    Task<IResponse> AbrirCaixaAsync();
    Task<IResponse> AjustarTrocoAsync(AjusteTrocoRequest req);
    Task<IResponse> EfetuarTransferenciaEntreContasAsync(TransferenciaRequest req);
    Task<IResponse> ExcluirAsync(int id);
    /// <summary>
    /// Closing a register returns a FileModel in the response.
    /// </summary>
    Task<IResponse<FileModel>> FecharCaixaUsuarioAsync(FecharCaixaRequest req);
    Task<IResponse<ContaDto>> ObterAsync(int id);
    /// <summary>
    /// Registers have their own paged and full lists, apart from the account lists.
    /// </summary>
    Task<IResponse<ListaPaginada<ContaDto>>> ObterCaixasPaginadosAsync(BasePagedQuery query);
    Task<IResponse<ListaPaginada<ContaDto>>> ObterPaginadosAsync(BasePagedQuery query);
    Task<IResponse<List<ContaDto>>> ObterTodosAsync();
    Task<IResponse<List<ContaDto>>> ObterTodosCaixasAsync();
    Task<IResponse<int>> SalvarAsync(ContaDto model);
    Task<IResponse> SangrarCaixaAsync(SangriaCaixaRequest req);
}
