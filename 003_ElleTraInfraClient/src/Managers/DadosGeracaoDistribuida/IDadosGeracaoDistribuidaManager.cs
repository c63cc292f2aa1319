using ElleTra.Application.Features;
using ElleTra.Application.Models;
using ElleTra.Application.Models.DTOs;
using ElleTra.Shared.Wrapper;

namespace ElleTra.Infra.Client.Managers.DadosGeracaoDistribuida;

/// <summary>
/// Distributed generation data: save one, paged list and bulk import.
/// </summary>
public interface IDadosGeracaoDistribuidaManager : IManager
{
    Task<IResponse<int>> SavarDadoGD(DadoGeracaoDistribuidaDto dado);
    Task<IResponse<ListaPaginada<DadoGeracaoDistribuidaDto>>> DadosGeracaoPaginadosAsync(BasePagedQuery query);
    Task<IResponse<int>> ImportarDadosGDCemig(List<DadoGeracaoDistribuidaDto> dados);
}
