/*
 * Two POST calls on the inherited HTTP helpers. One sends a RelatorioRecebimentosRequest and gets
 * the report back as a byte array. The other lists RecebimentoDto records by page. Both return the
 * base helper's IResponse unchanged, and the class keeps no state.
 */
using ElleTra.Application.Features;
using ElleTra.Application.Features.Instalacoes.Queries;
using ElleTra.Application.Models;
using ElleTra.Application.Models.DTOs;
using ElleTra.Application.Models.Requests;
using ElleTra.Infra.Client.Managers.Authentication;
using ElleTra.Infra.Client.Services.Notifications;
using ElleTra.Infra.Shared.Routes;
using ElleTra.Shared.Wrapper;
using System.Net.Http.Json;

namespace ElleTra.Infra.Client.Managers.Recebimentos
{
    public class RecebimentoManager : HttpClientBaseManager, IRecebimentoManager
    {
        public RecebimentoManager(HttpClient httpClient, NavigationManager navigationManager, IToastNotification toast, IAuthenticationManager authenticationManager) : base(httpClient, navigationManager, toast, authenticationManager)
        {
        }

        /// <summary>
        /// The bytes arrive wrapped in IResponse&lt;byte[]&gt;. This method hands the array to the
        /// caller untouched, with no check on its length or content.
        /// </summary>
        public async Task<IResponse<byte[]>> GerarRelatorioRecebimentosAsync(RelatorioRecebimentosRequest query)
        {
            return await PostResponseAsync<byte[]>(RecebimentosRoutes.RelatorioRecebimentos, query);
        }

        public async Task<IResponse<ListaPaginada<RecebimentoDto>>> ObterPaginadosAsync(BasePagedQuery query)
        {
            return await PostResponseAsync<ListaPaginada<RecebimentoDto>>(RecebimentosRoutes.Paginados, query);
        }
    }
}
