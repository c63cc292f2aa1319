/*
 * Posts a RelatorioInadimplentesQuery to the report route and returns the server's
 * RelatorioInadinplentesDTO wrapped in IResponse. The class holds no state.
 */
using ElleTra.Application.Features.Relatorios.Queries;
using ElleTra.Application.Models.DTOs.Relatorios;
using ElleTra.Infra.Client.Managers.Authentication;
using ElleTra.Infra.Client.Services.Notifications;
using ElleTra.Infra.Shared.Routes;
using ElleTra.Shared.Wrapper;
using System.Net.Http.Json;

namespace ElleTra.Infra.Client.Managers.Relatorios
{
    public class RelatorioManager : HttpClientBaseManager, IRelatorioManager
    {
        public RelatorioManager(HttpClient httpClient, NavigationManager navigationManager, IToastNotification toast, IAuthenticationManager authenticationManager) : base(httpClient, navigationManager, toast, authenticationManager)
        {
        }

        public async Task<IResponse<RelatorioInadinplentesDTO>> GerarRelatorioInadimplentesAsync(RelatorioInadimplentesQuery query)
        {
            // The fully qualified type name refers to the same type as the short
            // RelatorioInadinplentesDTO in the signature.
            return await PostResponseAsync<ElleTra.Application.Models.DTOs.Relatorios.RelatorioInadinplentesDTO>(RelatoriosRoutes.RelatorioInadimplentes, query);
        }
    }
}
