/*
 * Wraps the InstalacaoDto endpoints, including those for usinas, in typed calls built on the
 * HttpClientBaseManager helpers. Plain reads and removal take ids filled into SmartFormat route
 * templates, while save, paging and the query-based lookups POST their argument as the body. Two
 * calls deal with the consumidoras of a usina: ObterConsumidorasAsync reads them by usinaId and
 * SalvarConsumidorasAsync posts a SalvarConsumidorasCommand. No state is kept between calls.
 */
using SmartFormat;
using ElleTra.Application.Features;
using ElleTra.Application.Features.Faturas.Queries;
using ElleTra.Application.Features.Instalacoes.Commands;
using ElleTra.Application.Features.Instalacoes.Queries;
using ElleTra.Application.Models;
using ElleTra.Application.Models.DTOs;
using ElleTra.Infra.Client.Managers.Authentication;
using ElleTra.Infra.Client.Services.Notifications;
using ElleTra.Infra.Shared.Routes;
using ElleTra.Shared.Wrapper;
using System.Net.Http.Json;

namespace ElleTra.Infra.Client.Managers.Instalacoes
{
    public class InstalacaoManager : HttpClientBaseManager, IInstalacaoManager
    {
        #region Construtores

        public InstalacaoManager(HttpClient httpClient, NavigationManager navigationManager, IToastNotification toast, IAuthenticationManager authenticationManager) : base(httpClient, navigationManager, toast, authenticationManager)
        {
        }

        #endregion Construtores

        #region Métodos Públicos

        public async Task<IResponse> ExcluirAsync(int id)
        {
            return await DeleteResponseAsync(InstalacoesRoutes.Excluir.FormatSmart(new { id }));
        }

        public async Task<IResponse<int>> SalvarAsync(InstalacaoDto dto)
        {
            return await PostResponseAsync<int>(InstalacoesRoutes.Salvar, dto);
        }

        public async Task<IResponse<InstalacaoDto>> ObterAsync(int id)
        {
            return await GetResponseAsync<InstalacaoDto>(InstalacoesRoutes.Obter.FormatSmart(new { id }));
        }

        public async Task<IResponse<ListaPaginada<InstalacaoDto>>> ObterPaginadosAsync(BasePagedQuery query)
        {
            return await PostResponseAsync<ListaPaginada<InstalacaoDto>>(InstalacoesRoutes.ObterPaginados, query);
        }

        /// <summary>
        /// The reply type, ProspectoCobrancaDto, is the same type
        /// TituloManager.GerarFaturamentoPorProspectoAsync posts. A prospect fetched here can
        /// therefore be passed straight on to that method.
        /// </summary>
        public async Task<IResponse<ProspectoCobrancaDto>> ObterProspectoFaturasAsync(ObterProspectoFaturamentoQuery query)
        {
            return await PostResponseAsync<ProspectoCobrancaDto>(InstalacoesRoutes.ObterPropectoFaturas, query);
        }

        /// <summary>
        /// The placeholder in ObterConsumidoras is filled by name from usinaId, not id, so the
        /// template must use that exact spelling.
        /// </summary>
        public async Task<IResponse<IEnumerable<ConsumidoraGeradoraDto>>> ObterConsumidorasAsync(int usinaId)
        {
            return await GetResponseAsync<IEnumerable<ConsumidoraGeradoraDto>>(InstalacoesRoutes.ObterConsumidoras.FormatSmart(new { usinaId }));
        }

        /// <summary>
        /// This call uses the non-generic PostResponseAsync overload, so only the outcome comes
        /// back, with no payload.
        /// </summary>
        public async Task<IResponse> SalvarConsumidorasAsync(SalvarConsumidorasCommand command)
        {
            return await PostResponseAsync(InstalacoesRoutes.SalvarConsumidoras, command);
        }

        /// <summary>
        /// The body and result types are the same as ObterPaginadosAsync. Only the route differs,
        /// and the route alone decides which records are listed.
        /// </summary>
        public async Task<IResponse<ListaPaginada<InstalacaoDto>>> ObterUsinasPaginadasAsync(BasePagedQuery query)
        {
            return await PostResponseAsync<ListaPaginada<InstalacaoDto>>(InstalacoesRoutes.ObterUsinasPaginadas, query);
        }

        /// <summary>
        /// The query is posted rather than encoded in a GET URL, and the matching items come back
        /// as an IEnumerable.
        /// </summary>
        public async Task<IResponse<IEnumerable<InstalacaoDto>>> ObterConsumidorasDiponiveisPorUsinaAsync(ConsumidorasDiponiveisPorUsinaQuery query)
        {
            return await PostResponseAsync<IEnumerable<InstalacaoDto>>(InstalacoesRoutes.ObterConsumidorasDiponiveisPorUsina, query);
        }

        /// <summary>
        /// Not marked async: the helper's Task is returned directly without an await, so no async
        /// state machine is created for this call.
        /// </summary>
        public Task<IResponse<UsinaDto>> ObterUsinaPorIdAsync(ObterUsinaQuery query)
        {
            return PostResponseAsync<UsinaDto>(InstalacoesRoutes.ObterUsinaPorId, query);
        }

        #endregion Métodos Públicos
    }
}
