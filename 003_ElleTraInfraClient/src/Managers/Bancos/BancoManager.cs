/*
 * Typed HTTP client for banks. Each method picks a route from BancosRoutes, fills any id
 * placeholder with SmartFormat, and hands the request to the get, post or delete helper of
 * HttpClientBaseManager, returning its wrapped response as is. The class keeps no state of its
 * own: the HttpClient, navigation, toast and authentication services all go to the base
 * constructor.
 */
using SmartFormat;
using ElleTra.Application.Features.Bancos.Commands;
using ElleTra.Application.Features.Bancos.Queries;
using ElleTra.Application.Models.DTOs;
using ElleTra.Infra.Client.Managers.Authentication;
using ElleTra.Infra.Client.Services.Notifications;
using ElleTra.Infra.Shared.Routes;
using ElleTra.Shared.Wrapper;
using ElleTra.Application.Models;

namespace ElleTra.Infra.Client.Managers.Bancos
{
    public class BancoManager : HttpClientBaseManager, IBancoManager
    {
        public BancoManager(HttpClient httpClient, Microsoft.AspNetCore.Components.NavigationManager navigationManager, IToastNotification toast, IAuthenticationManager authenticationManager)
            : base(httpClient, navigationManager, toast, authenticationManager)
        {
        }

        public async Task<IResponse> DeleteAsync(int id)
        {
            // FormatSmart fills the {id} placeholder from the anonymous object's property of that
            // name, so with id 7 a template ending in {id} ends in 7.
            return await DeleteResponseAsync(BancosRoutes.Excluir.FormatSmart(new { id }));
        }

        /// <summary>
        /// Same route, body and result type as PaginadosAsync below.
        /// </summary>
        public async Task<IResponse<ListaPaginada<BancoDto>>> BancosPaginados(BancosPaginadosQuery request)
        {
            return await PostResponseAsync<ListaPaginada<BancoDto>>(BancosRoutes.Paginados, request);
        }

        public async Task<IResponse<List<BancoDto>>> GetAllAsync()
        {
            return await GetResponseAsync<List<BancoDto>>(BancosRoutes.ObterTodos);
        }

        public async Task<IResponse<BancoDto>> GetByIdAsync(int id)
        {
            // Unlike the paged query, a single bank is fetched by GET, with the id carried in the
            // route.
            return await GetResponseAsync<BancoDto>(BancosRoutes.ObterPorId.FormatSmart(new { id }));
        }

        public async Task<IResponse<int>> SaveAsync(BancoDto request)
        {
            return await PostResponseAsync<int>(BancosRoutes.Save, request);
        }

        public async Task<IResponse<int>> DefinirLogoAsync(DefinirLogoBancoCommand request)
        {
            return await PostResponseAsync<int>(BancosRoutes.Save, request);
        }
        public async Task<IResponse<ListaPaginada<BancoDto>>> PaginadosAsync
            (BancosPaginadosQuery request)
        {
            return await PostResponseAsync<ListaPaginada<BancoDto>>(BancosRoutes.Paginados, request);
        }
    }
}
