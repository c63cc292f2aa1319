/*
 * HTTP client for ContaRoutes: listing, fetch, save and delete of contas and caixas, plus the
 * AbrirCaixa, FecharCaixa, AjustarTroco, Sangria and transfer operations. Calls without a result
 * use the non-generic PostResponseAsync overload and return a plain IResponse. Closing returns a
 * FileModel, and saving returns an int. Every call delegates to HttpClientBaseManager, which
 * receives the constructor's dependencies.
 */
using SmartFormat;
using ElleTra.Application.Features;
using ElleTra.Application.Models;
using ElleTra.Application.Models.DTOs;
using ElleTra.Application.Models.Requests;
using ElleTra.Infra.Client.Managers.Authentication;
using ElleTra.Infra.Client.Services.Notifications;
using ElleTra.Infra.Shared.Routes;
using ElleTra.Shared.Wrapper;

namespace ElleTra.Infra.Client.Managers.Contas
{
    public class ContaManager : HttpClientBaseManager, IContaManager
    {
        public ContaManager(HttpClient httpClient, Microsoft.AspNetCore.Components.NavigationManager navigationManager, IToastNotification toast, IAuthenticationManager authenticationManager)
            : base(httpClient, navigationManager, toast, authenticationManager)
        {
        }
        public async Task<IResponse> AbrirCaixaAsync()
        {
            // Opening sends no payload: null! passes null as the body while silencing the nullable
            // warning, so the base post helper must accept a null body.
            return await PostResponseAsync(ContaRoutes.AbrirCaixa, null!);
        }

        public async Task<IResponse> AjustarTrocoAsync(AjusteTrocoRequest req)
        {
            return await PostResponseAsync(ContaRoutes.AjustarTroco, req);
        }

        public async Task<IResponse> EfetuarTransferenciaEntreContasAsync(TransferenciaRequest req)
        {
            return await PostResponseAsync(ContaRoutes.Tranferencia, req);
        }

        public async Task<IResponse> ExcluirAsync(int id)
        {
            return await DeleteResponseAsync(ContaRoutes.Excluir.FormatSmart(new { id }));
        }

        public async Task<IResponse<FileModel>> FecharCaixaUsuarioAsync(FecharCaixaRequest req)
        {
            // Closing is the only call here that returns a FileModel rather than an int or a plain
            // result.
            return await PostResponseAsync<FileModel>(ContaRoutes.FecharCaixa, req);
        }

        public async Task<IResponse<ContaDto>> ObterAsync(int id)
        {
            return await GetResponseAsync<ContaDto>(ContaRoutes.Obter.FormatSmart(new { id }));
        }

        /// <summary>
        /// Caixas and contas share ContaDto and BasePagedQuery but use separate routes, both here
        /// and in the two ObterTodos methods.
        /// </summary>
        public async Task<IResponse<ListaPaginada<ContaDto>>> ObterCaixasPaginadosAsync(BasePagedQuery query)
        {
            return await PostResponseAsync<ListaPaginada<ContaDto>>(ContaRoutes.ObterCaixasPaginados, query);
        }

        public async Task<IResponse<ListaPaginada<ContaDto>>> ObterPaginadosAsync(BasePagedQuery query)
        {
            return await PostResponseAsync<ListaPaginada<ContaDto>>(ContaRoutes.ObterContasPaginadas, query);
        }

        public async Task<IResponse<List<ContaDto>>> ObterTodosAsync()
        {
            return await GetResponseAsync<List<ContaDto>>(ContaRoutes.ObterContas);
        }

        public async Task<IResponse<List<ContaDto>>> ObterTodosCaixasAsync()
        {
            return await GetResponseAsync<List<ContaDto>>(ContaRoutes.ObterCaixas);
        }

        public async Task<IResponse<int>> SalvarAsync(ContaDto model)
        {
            return await PostResponseAsync<int>(ContaRoutes.Salvar, model);
        }

        public async Task<IResponse> SangrarCaixaAsync(SangriaCaixaRequest req)
        {
            return await PostResponseAsync(ContaRoutes.Sangria, req);
        }
    }
}
