/*
 * Sends DadoGeracaoDistribuidaDto data to the server through the HTTP helpers inherited from
 * HttpClientBaseManager. One record goes to the save route, a list goes to the import route, and a
 * paging query goes to the listing route. Each method makes one awaited POST with the argument as
 * the body and returns the base helper's IResponse unchanged. The class has no fields of its own.
 */
using ElleTra.Application.Features;
using ElleTra.Application.Features.Instalacoes.Queries;
using ElleTra.Application.Models;
using ElleTra.Application.Models.DTOs;
using ElleTra.Infra.Client.Managers.Authentication;
using ElleTra.Infra.Client.Services.Notifications;
using ElleTra.Infra.Shared.Routes;
using ElleTra.Shared.Wrapper;
using System.Net.Http.Json;


namespace ElleTra.Infra.Client.Managers.DadosGeracaoDistribuida
{
    public class DadosGeracaoDistribuidaManager : HttpClientBaseManager, IDadosGeracaoDistribuidaManager
    {
        public DadosGeracaoDistribuidaManager(HttpClient httpClient, NavigationManager navigationManager, IToastNotification toast, IAuthenticationManager authenticationManager) : base(httpClient, navigationManager, toast, authenticationManager)
        {
        }

        /// <summary>
        /// The integer in the reply is whatever the save route returns, and this method does not
        /// inspect the response before handing it back.
        /// </summary>
        public async Task<IResponse<int>> SavarDadoGD(DadoGeracaoDistribuidaDto dado)
        {
            return await PostResponseAsync<int>(DadosGdRoutes.Salvar, dado);
        }

        public async Task<IResponse<ListaPaginada<DadoGeracaoDistribuidaDto>>> DadosGeracaoPaginadosAsync(BasePagedQuery query)
        {
            return await PostResponseAsync<ListaPaginada<DadoGeracaoDistribuidaDto>>(DadosGdRoutes.Paginados, query);
        }

        /// <summary>
        /// The whole list travels as one request body, and an empty list is posted as it is, with
        /// no client-side check.
        /// </summary>
        public async Task<IResponse<int>> ImportarDadosGDCemig(List<DadoGeracaoDistribuidaDto> dados)
        {
            return await PostResponseAsync<int>(DadosGdRoutes.ImportarGDCemig, dados);
        }
    }
}
