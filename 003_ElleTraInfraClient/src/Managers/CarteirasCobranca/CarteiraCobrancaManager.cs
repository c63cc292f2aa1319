/*
 * HTTP client for the CarteiraCobranca endpoints. Reads by id use GET with the id placed in the
 * route; the paged list, save, certificate and image edits, and webhook operations each POST a
 * command or query to their own route. Every call goes through an HttpClientBaseManager helper and
 * returns its wrapped IResponse. Webhook listing yields a WebhookListResponse and removal a bool.
 * Nothing is stored here beyond what the base constructor receives.
 */
using SmartFormat;
using ElleTra.Application.Features;
using ElleTra.Application.Features.CarteirasCobranca.Commands;
using ElleTra.Application.Features.CarteirasCobranca.Queries;
using ElleTra.Application.Models;
using ElleTra.Application.Models.DTOs;
using ElleTra.Application.Models.Responses.PagPix;
using ElleTra.Infra.Client.Managers.Authentication;
using ElleTra.Infra.Client.Services.Notifications;
using ElleTra.Infra.Shared.Routes;
using ElleTra.Shared.Wrapper;

namespace ElleTra.Infra.Client.Managers.CarteirasCobranca
{
    public class CarteiraCobrancaManager : HttpClientBaseManager, ICarteiraCobrancaManager
    {
        public CarteiraCobrancaManager(HttpClient httpClient, Microsoft.AspNetCore.Components.NavigationManager navigationManager, IToastNotification toast, IAuthenticationManager authenticationManager)
            : base(httpClient, navigationManager, toast, authenticationManager)
        {
        }

        public async Task<IResponse> ExcluirAsync(int id)
        {
            // The id fills the route's {id} placeholder by property name; this is the only method
            // here using DeleteResponseAsync.
            return await DeleteResponseAsync(CarteiraCobrancaRoutes.Remover.FormatSmart(new { id }));
        }

        /// <summary>
        /// The DTO itself serves as the add/edit model, fetched by GET from the Obter route.
        /// </summary>
        public async Task<IResponse<CarteiraCobrancaDto>> GetAddEditModelByIdAsync(int id)
        {
            return await GetResponseAsync<CarteiraCobrancaDto>(CarteiraCobrancaRoutes.Obter.FormatSmart(new { id }));
        }

        public async Task<IResponse<List<CarteiraCobrancaDto>>> ObterTodasAsync()
        {
            return await GetResponseAsync<List<CarteiraCobrancaDto>>(CarteiraCobrancaRoutes.ObterTodos);
        }

        public async Task<IResponse<ListaPaginada<CarteiraCobrancaDto>>> GetCaretirasCobrancaPaginadasAsync(CarteirasCobrancaPaginadasQuery query)
        {
            return await PostResponseAsync<ListaPaginada<CarteiraCobrancaDto>>(CarteiraCobrancaRoutes.ObterPaginados, query);
        }

        public async Task<IResponse<int>> SaveAsync(CarteiraCobrancaDto request)
        {
            return await PostResponseAsync<int>(CarteiraCobrancaRoutes.Salvar, request);
        }

        /// <summary>
        /// This and the other Edit methods below each post their own command type to a dedicated
        /// route with an int result; they differ only in route and payload.
        /// </summary>
        public async Task<IResponse<int>> EditCertificadoEfi(AddEditCertificadoEfiCommand request)
        {
            return await PostResponseAsync<int>(CarteiraCobrancaRoutes.EditCertificadoEfi, request);
        }

        public async Task<IResponse<int>> EditFundoEndBoleto(EditImagemFundoEndBoletoCartCobCommand request)
        {
            return await PostResponseAsync<int>(CarteiraCobrancaRoutes.EditImagenFundoEndBoleto, request);
        }

        public async Task<IResponse<int>> EditImagemUsoCorreios(EditImagemParaUsoCorreiosCartCobCommand request)
        {
            return await PostResponseAsync<int>(CarteiraCobrancaRoutes.EditImagenParaUsoCorreios, request);
        }

        public async Task<IResponse<int>> EditLogoBoleto(EditLogoBoletoCommand request)
        {
            return await PostResponseAsync<int>(CarteiraCobrancaRoutes.EditLogoBoleto, request);
        }

        public async Task<IResponse<int>> EditSeloMalaDireta(EditSeloMalaDiretaCartCobCommand request)
        {
            return await PostResponseAsync<int>(CarteiraCobrancaRoutes.EditSeloMalaDireta, request);
        }

        /// <summary>
        /// Webhooks are read with POST rather than GET, so the query object travels in the request
        /// body.
        /// </summary>
        public async Task<IResponse<WebhookListResponse>> GetWebhooksAsync(GetWebhooksQuery request)
        {
            return await PostResponseAsync<WebhookListResponse>(CarteiraCobrancaRoutes.GetWebhooks, request);
        }

        public async Task<IResponse<bool>> RemoveWebhookAsync(ElleTra.Application.Features.CarteirasCobranca.Commands.RemoveWebhook.RemoveWebhookCommand request)
        {
            return await PostResponseAsync<bool>(CarteiraCobrancaRoutes.RemoveWebhook, request);
        }

        /// <summary>
        /// The helper is called with an int result type, but the method returns only the
        /// non-generic IResponse. Callers therefore see success and messages but not the value.
        /// </summary>
        public async Task<IResponse> AdicionarWebhookAsync(ElleTra.Application.Features.CarteirasCobranca.Commands.ConfigWebhook.ConfigWebhookCommand request)
        {
            return await PostResponseAsync<int>(CarteiraCobrancaRoutes.ConfigWebhook, request);
        }
    }
}
