/*
 * Provides CRUD and paging for TipoInstalacaoDto over the inherited HTTP helpers. Ids go into
 * SmartFormat route templates for GET and DELETE, while save and paging POST their argument.
 * Unlike the save calls of the other managers in this set, saving here returns only the
 * non-generic IResponse. Paging takes a TiposInstalacaoPaginadosQuery rather than a
 * BasePagedQuery.
 */
using SmartFormat;
using ElleTra.Application.Features;
using ElleTra.Application.Features.TiposInstalacao.Queries;
using ElleTra.Application.Models;
using ElleTra.Application.Models.DTOs;
using ElleTra.Infra.Client.Managers.Authentication;
using ElleTra.Infra.Client.Services.Notifications;
using ElleTra.Infra.Shared.Routes;
using ElleTra.Shared.Wrapper;
using System.Net.Http.Json;

namespace ElleTra.Infra.Client.Managers.TiposInstalacao
{
    public class TipoInstalacaoManager : HttpClientBaseManager, ITipoInstalacaoManager
    {
        public TipoInstalacaoManager(HttpClient httpClient, NavigationManager navigationManager, IToastNotification toast, IAuthenticationManager authenticationManager) : base(httpClient, navigationManager, toast, authenticationManager)
        {
        }

        public async Task<IResponse<TipoInstalacaoDto>> ObterAsync(int id)
        {
           // The anonymous member must stay named id so FormatSmart can fill the Obter template's
           // placeholder.
           return await GetResponseAsync<TipoInstalacaoDto>(TipoInstalacaoRoutes.Obter.FormatSmart(new { id }));
           
        }

        public async Task<IResponse<List<TipoInstalacaoDto>>> ObterTodosAsync()
        {
            return await GetResponseAsync<List<TipoInstalacaoDto>>(TipoInstalacaoRoutes.ObterTodos);
        }

        /// <summary>
        /// No id comes back from the save, so a caller that needs the stored record must read it
        /// again.
        /// </summary>
        public async Task<IResponse> SalvarAsync( TipoInstalacaoDto model)
        {
            return await PostResponseAsync(TipoInstalacaoRoutes.Salvar,model);
        }

        public async Task<IResponse> ExcluirAsync(int id)
        {
            return await DeleteResponseAsync(TipoInstalacaoRoutes.Excluir.FormatSmart(new { id }));
        }

        /// <summary>
        /// The typed query is posted as it is to the ObterPaginados route.
        /// </summary>
        public async Task<IResponse<ListaPaginada<TipoInstalacaoDto>>> TiposInstalacaoPaginadasAsync(TiposInstalacaoPaginadosQuery request)
        {
            return await PostResponseAsync<ListaPaginada<TipoInstalacaoDto>>(TipoInstalacaoRoutes.ObterPaginados, request);
        }
    }
}
