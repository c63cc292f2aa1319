/*
 * HTTP client for contracts: fetch by id, fetch by installation number, and save. Each call is
 * routed through ContratoRoutes and the HttpClientBaseManager helpers.
 */
using SmartFormat;
using ElleTra.Application.Models;
using ElleTra.Application.Models.DTOs;
using ElleTra.Infra.Client.Managers.Authentication;
using ElleTra.Infra.Client.Services.Notifications;
using ElleTra.Infra.Shared.Routes;
using ElleTra.Shared.Wrapper;
using System.Net.Http.Json;

namespace ElleTra.Infra.Client.Managers.Contratos
{
    public class ContratoManager : HttpClientBaseManager, IContratoManager
    {
        // constructor used by DI
        public ContratoManager(HttpClient httpClient, Microsoft.AspNetCore.Components.NavigationManager navigationManager, IToastNotification toast, IAuthenticationManager authenticationManager)
            : base(httpClient, navigationManager, toast, authenticationManager)
        {
        }

        public async Task<IResponse<ContratoDto>> ObterAsync(int id)
        {
            return await GetResponseAsync<ContratoDto>(ContratoRoutes.Obter.FormatSmart(new { id }));
        }

        public async Task<IResponse<ContratoClienteDto>> ObterContratoInstalacaoQuery(string numeroInstalacao)
        {
            // The anonymous property name numeroInstalacao must match the route's placeholder,
            // since SmartFormat matches by name; for example, 12345 fills it with 12345.
            return await GetResponseAsync<ContratoClienteDto>(ContratoRoutes.ObterContratoInstalacao.FormatSmart(new { numeroInstalacao }));
        }

        public async Task<IResponse<int>> SalvarAsync(ContratoDto model)
        {
            // Returns the int result from the base post helper, as the save methods of the other
            // managers do.
            return await PostResponseAsync<int>(ContratoRoutes.Salvar, model);
        }
    }
}
