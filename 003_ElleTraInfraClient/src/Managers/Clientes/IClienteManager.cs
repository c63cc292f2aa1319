/*
 * Declares the customer calls that the WebAssembly app resolves to ClienteManager. Besides the
 * customer records, it reads each customer's contracts and installations.
 */
using ElleTra.Application.Features;
using ElleTra.Application.Features.Clientes.Commands.AddEditCliente;
using ElleTra.Application.Features.Clientes.Queries.GetClienteSelecao;
using ElleTra.Application.Features.Clientes.Queries.GetClientesPaginados;
using ElleTra.Application.Models;
using ElleTra.Application.Models.DTOs;
using ElleTra.Shared.Wrapper;

namespace ElleTra.Infra.Client.Managers.Clientes;

/// <summary>
/// Customers, their contracts and their installations.
/// </summary>
public interface IClienteManager : IManager
{
    Task<IResponse<ListaPaginada<ClienteDto>>> GetClientesPaginadosAsync(GetClientesPaginadosQuery query);
    Task<IResponse<ListaPaginada<ContratoDto>>> GetClienteContratosPaginadosAsync(BasePagedQuery query);
    /// <summary>
    /// The edit model comes back as AddEditClienteCommand, while SaveAsync takes a ClienteDto.
    /// </summary>
    Task<IResponse<AddEditClienteCommand>> GetAddEditModelByIdAsync(int id);
    /// <summary>
    /// A search text returns a short selection list.
    /// </summary>
    Task<IResponse<List<ClienteSelecaoResult>>> GetClientesSelecaoAsync(string busca);
    Task<IResponse<int>> SaveAsync(ClienteDto request);
    /// <summary>
    /// Returns all of the customer's installations; GetInstalacoesSemContratoPorClienteId returns
    /// only those with no contract.
    /// </summary>
    Task<IResponse<List<InstalacaoDto>>> GetInstalacoesPorClienteId(int clienteId);
    Task<IResponse> ExcluirAsync(int id);
    Task<IResponse<ClienteDto>> ObterAsync(int id);
    Task<IResponse<List<InstalacaoDto>>> GetInstalacoesSemContratoPorClienteId(int clienteId);
}
