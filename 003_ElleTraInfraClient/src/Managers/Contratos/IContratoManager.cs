using ElleTra.Application.Models.DTOs;
using ElleTra.Shared.Wrapper;

namespace ElleTra.Infra.Client.Managers.Contratos;

/// <summary>
/// Contracts: read, read by installation number and save.
/// </summary>
public interface IContratoManager : IManager
{
    Task<IResponse<ContratoDto>> ObterAsync(int id);
    Task<IResponse<ContratoClienteDto>> ObterContratoInstalacaoQuery(string numeroInstalacao);
    Task<IResponse<int>> SalvarAsync(ContratoDto model);
}
