/*
 * Gives the UI typed calls for GrupoClienteDto, each mapped to one HTTP verb on the base-class
 * helpers. Reads by id and the full list use GET, paging and saving POST their argument as the
 * body, and removal uses DELETE. Routes that carry an id are SmartFormat templates filled before
 * the call, so the anonymous object's property name must match the template's placeholder. No
 * fields are kept here, and every result is the base helper's IResponse returned unchanged.
 */
using SmartFormat;
using ElleTra.Application.Features;
using ElleTra.Application.Models;
using ElleTra.Application.Models.DTOs;
using ElleTra.Infra.Client.Managers.Authentication;
using ElleTra.Infra.Client.Services.Notifications;
using ElleTra.Infra.Shared.Routes;
using ElleTra.Shared.Wrapper;
using System.Net.Http.Json;

namespace ElleTra.Infra.Client.Managers.GruposClientes
{
    /// <summary>
    /// Client wrapper for customer group endpoints.
    /// </summary>
    public class GrupoClienteManager : HttpClientBaseManager, IGrupoClienteManager
    {
        #region Construtores

        public GrupoClienteManager(HttpClient httpClient, NavigationManager navigationManager, IToastNotification toast, IAuthenticationManager authenticationManager) : base(httpClient, navigationManager, toast, authenticationManager)
        {
        }

        #endregion Construtores

        #region Métodos Públicos

        /// <summary>
        /// FormatSmart matches by name, so with id = 7 the placeholder named id in the Obter
        /// template becomes "7". Renaming the anonymous member would break the substitution.
        /// </summary>
        public async Task<IResponse<GrupoClienteDto>> ObterAsync(int id)
        {
            return await GetResponseAsync<GrupoClienteDto>(GruposClientesRoutes.Obter.FormatSmart(new { id }));
        }

        public async Task<IResponse<ListaPaginada<GrupoClienteDto>>> ObterPaginadosAsync(BasePagedQuery query)
        {
            return await PostResponseAsync<ListaPaginada<GrupoClienteDto>>(GruposClientesRoutes.ObterPaginados, query);
        }

        public async Task<IResponse<List<GrupoClienteDto>>> ObterTodosAsync()
        {
            return await GetResponseAsync<List<GrupoClienteDto>>(GruposClientesRoutes.ObterTodos);
        }

        /// <summary>
        /// The whole DTO is the POST body, and the integer in the reply is passed through without
        /// checks.
        /// </summary>
        public async Task<IResponse<int>> SalvarAsync(GrupoClienteDto model)
        {
            return await PostResponseAsync<int>(GruposClientesRoutes.Save, model);
        }

        /// <summary>
        /// Only the non-generic IResponse comes back, so callers get the outcome but no data.
        /// </summary>
        public async Task<IResponse> ExcluirAsync(int id)
        {
            return await DeleteResponseAsync(GruposClientesRoutes.Excluir.FormatSmart(new { id }));
        }

        #endregion Métodos Públicos
    }
}
