/*
 * Declares the bank calls that the WebAssembly app resolves to BancoManager. Reads come as a paged
 * list, a full list or a single record, and writes return an int in the response.
 */
using ElleTra.Application.Features.Bancos.Commands;
using ElleTra.Application.Features.Bancos.Queries;
using ElleTra.Application.Models;
using ElleTra.Application.Models.DTOs;
using ElleTra.Shared.Wrapper;

namespace ElleTra.Infra.Client.Managers.Bancos;

/// <summary>
/// Banks: paged and full lists, lookup by id, save, logo and delete.
/// </summary>
public interface IBancoManager : IManager
{
    Task<IResponse> DeleteAsync(int id);
    Task<IResponse<ListaPaginada<BancoDto>>> BancosPaginados(BancosPaginadosQuery request);
    Task<IResponse<List<BancoDto>>> GetAllAsync();
    Task<IResponse<BancoDto>> GetByIdAsync(int id);
    Task<IResponse<int>> SaveAsync(BancoDto request);
    /// <summary>
    /// The logo is sent through its own command rather than through SaveAsync.
    /// </summary>
    Task<IResponse<int>> DefinirLogoAsync(DefinirLogoBancoCommand request);
    Task<IResponse<ListaPaginada<BancoDto>>> PaginadosAsync(BancosPaginadosQuery request);
}
