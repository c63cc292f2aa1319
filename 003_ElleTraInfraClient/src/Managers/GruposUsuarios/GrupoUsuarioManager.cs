/*
 * Maps each GrupoUsuarioDto operation to one call on the inherited HTTP helpers. Removal by id
 * uses DELETE on the Remover route, single and full reads use GET, and paging and saving POST
 * their argument as the request body. Id-based routes are SmartFormat templates filled from an
 * anonymous object before sending. The class holds no fields and caches nothing.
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

namespace ElleTra.Infra.Client.Managers.GruposUsuarios
{
    public class GrupoUsuarioManager : HttpClientBaseManager, IGrupoUsuarioManager
    {
        #region Construtores

        public GrupoUsuarioManager(HttpClient httpClient, NavigationManager navigationManager, IToastNotification toast, IAuthenticationManager authenticationManager) : base(httpClient, navigationManager, toast, authenticationManager)
        {
        }

        #endregion Construtores

        #region Métodos Públicos

        /// <summary>
        /// This method uses the Remover route, while the public name stays ExcluirAsync to satisfy
        /// IGrupoUsuarioManager.
        /// </summary>
        public async Task<IResponse> ExcluirAsync(int id)
        {
            return await DeleteResponseAsync(GruposUsuariosRoutes.Remover.FormatSmart(new { id }));
        }

        /// <summary>
        /// The anonymous member must stay named id, because FormatSmart fills the Obter template's
        /// placeholder by name.
        /// </summary>
        public async Task<IResponse<GrupoUsuarioDto>> ObterAsync(int id)
        {
            return await GetResponseAsync<GrupoUsuarioDto>(GruposUsuariosRoutes.Obter.FormatSmart(new { id }));
        }

        public async Task<IResponse<ListaPaginada<GrupoUsuarioDto>>> ObterPaginadosAsync(BasePagedQuery query)
        {
            return await PostResponseAsync<ListaPaginada<GrupoUsuarioDto>>(GruposUsuariosRoutes.ObterPaginados, query);
        }

        public async Task<IResponse<List<GrupoUsuarioDto>>> ObterTodosAsync()
        {
            return await GetResponseAsync<List<GrupoUsuarioDto>>(GruposUsuariosRoutes.ObterTodos);
        }

        /// <summary>
        /// The DTO travels as the POST body, and the int in the reply is returned to the caller
        /// unchanged.
        /// </summary>
        public async Task<IResponse<int>> SalvarAsync(GrupoUsuarioDto model)
        {
            return await PostResponseAsync<int>(GruposUsuariosRoutes.Save, model);
        }

        #endregion Métodos Públicos
    }
}
