/*
 * Turns address lookups into typed calls on the inherited HTTP helpers. A cep value or a UF id is
 * placed into a SmartFormat route template and fetched with GET, and the UF list is a plain GET.
 * The paged municipality listing POSTs its query instead. No state is kept.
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

namespace ElleTra.Infra.Client.Managers.Localizacao
{
    public class LocalizacaoManager : HttpClientBaseManager, ILocalizacaoManager
    {
        public LocalizacaoManager(HttpClient httpClient, NavigationManager navigationManager, IToastNotification toast, IAuthenticationManager authenticationManager) : base(httpClient, navigationManager, toast, authenticationManager)
        {
        }

        /// <summary>
        /// The cep string is inserted into the template as given, with no trimming or format check,
        /// so whatever the caller passes becomes part of the URL.
        /// </summary>
        public async Task<IResponse<BuscaCepDto>> BuscarCep(string cep)
        {
            return await GetResponseAsync<BuscaCepDto>(EnderecosRoutes.GetEndByCep.FormatSmart(new { cep }));
        }

        /// <summary>
        /// Returns every MunicipioDto the route gives for ufId in a single list.
        /// GetMunicipiosPorUfIdPaginados is the paged alternative.
        /// </summary>
        public async Task<IResponse<List<MunicipioDto>>> GetMunicipiosPorUfId(int ufId)
        {
            return await GetResponseAsync<List<MunicipioDto>>(EnderecosRoutes.GetMunicipiosByUfId.FormatSmart(new { ufId }));
        }

        public async Task<IResponse<ListaPaginada<MunicipioDto>>> GetMunicipiosPorUfIdPaginados(BasePagedQuery query)
        {
            return await PostResponseAsync<ListaPaginada<MunicipioDto>>(EnderecosRoutes.GetMunicipiosByUfIdPagindados, query);
        }

        public async Task<IResponse<List<UfDto>>> GetUfs()
        {
            return await GetResponseAsync<List<UfDto>>(EnderecosRoutes.GetAllUfs);
        }
    }
}
