/*
 * Declares the client contract for InstalacaoDto data on top of IBaseManager<InstalacaoDto>,
 * adding paged, per-usina and query-driven reads and one save command, each awaited and wrapped in
 * IResponse.
 */
using ElleTra.Application.Features;
using ElleTra.Application.Features.Faturas.Queries;
using ElleTra.Application.Features.Instalacoes.Commands;
using ElleTra.Application.Features.Instalacoes.Queries;
using ElleTra.Application.Models;
using ElleTra.Application.Models.DTOs;
using ElleTra.Shared.Wrapper;

namespace ElleTra.Infra.Client.Managers.Instalacoes;

public interface IInstalacaoManager : IBaseManager<InstalacaoDto>
{
    Task<IResponse<ListaPaginada<InstalacaoDto>>> ObterUsinasPaginadasAsync(BasePagedQuery query);
    Task<IResponse<ProspectoCobrancaDto>> ObterProspectoFaturasAsync(ObterProspectoFaturamentoQuery query);
    Task<IResponse<IEnumerable<ConsumidoraGeradoraDto>>> ObterConsumidorasAsync(int usinaId);
    /// <summary>
    /// Carries no payload in its IResponse, so the caller learns only success or failure.
    /// </summary>
    Task<IResponse> SalvarConsumidorasAsync(SalvarConsumidorasCommand command);
    Task<IResponse<IEnumerable<InstalacaoDto>>> ObterConsumidorasDiponiveisPorUsinaAsync(ConsumidorasDiponiveisPorUsinaQuery query);
    Task<IResponse<UsinaDto>> ObterUsinaPorIdAsync(ObterUsinaQuery query);
    
}
