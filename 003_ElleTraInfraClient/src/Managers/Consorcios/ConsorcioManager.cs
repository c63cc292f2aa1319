/*
 * Each method maps one call to a ConsorcioRoutes entry and returns the wrapped result of the
 * matching HttpClientBaseManager helper. Every constructor dependency goes to the base class.
 */
using SmartFormat;
using ElleTra.Application.Models;
using ElleTra.Application.Models.DTOs;
using ElleTra.Infra.Client.Managers.Authentication;
using ElleTra.Infra.Client.Services.Notifications;
using ElleTra.Infra.Shared.Routes;
using ElleTra.Shared.Wrapper;

namespace ElleTra.Infra.Client.Managers.Consorcios
{
    /// <summary>
    /// Typed client for consortia: paged list, full list, save and delete.
    /// </summary>
    public class ConsorcioManager : HttpClientBaseManager, IConsorcioManager
    {
        public ConsorcioManager(HttpClient httpClient, Microsoft.AspNetCore.Components.NavigationManager navigationManager, IToastNotification toast, IAuthenticationManager authenticationManager)
            : base(httpClient, navigationManager, toast, authenticationManager)
        {
        }

        public async Task<IResponse<ListaPaginada<ConsorcioDto>>> ObterPaginadosAsync(Application.Features.BasePagedQuery query)
        {
            // The page request travels as a POST body, so paging and filter fields need no query
            // string.
            return await PostResponseAsync<ListaPaginada<ConsorcioDto>>(ConsorcioRoutes.Paginados, query);
        }

        public async Task<IResponse<List<ConsorcioDto>>> ObterTodosAsync()
        {
            return await GetResponseAsync<List<ConsorcioDto>>(ConsorcioRoutes.ObterTodos);
        }

        public async Task<IResponse<int>> SalvarAsync(ConsorcioDto model)
        {
            return await PostResponseAsync<int>(ConsorcioRoutes.Salvar, model);
        }

        public async Task<IResponse> ExcluirAsync(int id)
        {
            // SmartFormat fills the {id} placeholder from the anonymous object's id property; for
            // example, id 3 gives a route ending in 3.
            return await DeleteResponseAsync(ConsorcioRoutes.Excluir.FormatSmart(new { id }));
        }
    }
}
