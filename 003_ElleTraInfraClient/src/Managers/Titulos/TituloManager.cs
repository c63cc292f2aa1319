/*
 * Client calls for TituloDto data: paging, issuing faturas from a prospect or a command, sending,
 * printing, baixa, contract assignment and due-date changes, plus boleto lookups. Nearly every
 * call is a POST, and even single ids and id arrays travel as the request body rather than in the
 * URL. Only ConsultarBoletoSicoobAsync and ImprimirTitulosNaoImpressosAsync use GET. Every result
 * is the base helper's IResponse returned unchanged.
 */
using SmartFormat;
using ElleTra.Application.Features;
using ElleTra.Application.Features.Faturas.Commands;
using ElleTra.Application.Features.Faturas.Queries;
using ElleTra.Application.Features.Instalacoes.Commands;
using ElleTra.Application.Features.Titulos.Commands;
using ElleTra.Application.Models;
using ElleTra.Application.Models.DTOs;
using ElleTra.Application.Models.DTOs.Sicoob;
using ElleTra.Infra.Client.Managers.Authentication;
using ElleTra.Infra.Client.Services.Notifications;
using ElleTra.Infra.Shared.Routes;
using ElleTra.Shared.Wrapper;
using System.Net.Http.Json;
using System.Security.Claims;

namespace ElleTra.Infra.Client.Managers.Titulos
{
    public class TituloManager : HttpClientBaseManager, ITituloManager
    {

        public TituloManager(HttpClient httpClient,
            NavigationManager navigationManager, IToastNotification toast, IAuthenticationManager authenticationManager) : base(httpClient, navigationManager, toast,
            authenticationManager)
        {
        }

        public async Task<IResponse<ListaPaginada<TituloDto>>> ObterPaginadosAsync(BasePagedQuery query)
        {
            return await PostResponseAsync<ListaPaginada<TituloDto>>(TitulosRoutes.ObterPaginados, query);   
        }

        /// <summary>
        /// The ProspectoCobrancaDto posted here is the type
        /// InstalacaoManager.ObterProspectoFaturasAsync returns, so a fetched prospect can be sent
        /// on without conversion.
        /// </summary>
        public async Task<IResponse<RetornoEmissaoFaturasDto>> GerarFaturamentoPorProspectoAsync(ProspectoCobrancaDto query)
        {
            return await PostResponseAsync<RetornoEmissaoFaturasDto>(TitulosRoutes.GerarFaturamentoPorProspecto, query);   
        }

        /// <summary>
        /// The id array is the whole POST body. An empty array is still sent, and the reply is a
        /// list of TituloImpressaoDto rather than raw bytes.
        /// </summary>
        public async Task<IResponse<List<TituloImpressaoDto>>> ImprimirTitulosAsync(int[] ids)
        {
            return await PostResponseAsync<List<TituloImpressaoDto>>(TitulosRoutes.ImprimirTitulos, ids);   
        }

        /// <summary>
        /// This is the batch form of EnviarTituloAsync. The server's list of TituloDto is passed
        /// back unchanged.
        /// </summary>
        public async Task<IResponse<List<TituloDto>>> EnviarTitulosAsync(int[] ids)
        {
            return await PostResponseAsync<List<TituloDto>>(TitulosRoutes.EnviarTitulos, ids);   
        }

        /// <summary>
        /// The single id travels as the request body rather than in the route.
        /// </summary>
        public async Task<IResponse<TituloDto>> EnviarTituloAsync(int id)
        {
            return await PostResponseAsync<TituloDto>(TitulosRoutes.EnviarTitulo, id);
        }

        /// <summary>
        /// The integer in the reply is passed through without inspection.
        /// </summary>
        public async Task<IResponse<int>> EmitirFaturaAsync(EmitirFaturaCommand request)
        {
            return await PostResponseAsync<int>(TitulosRoutes.EmitirFatura, request);
        }

        public async Task<IResponse<BoletoSicoobDto>> ConsultarBoletoSicoobAsync( int nossoNumero )
        {
            // This is the only method in this class that fills a route template, so the
            // placeholder must be named nossoNumero to match the anonymous member.
            return await GetResponseAsync<BoletoSicoobDto>(TitulosRoutes.ConsultarBoletoSicoob.FormatSmart(new { nossoNumero }));
        }

        public async Task<IResponse<List<TituloDto>>> ConsultarBoletosPagadorAsync(BoletosPagadorQuery query)
        {
            return await PostResponseAsync<List<TituloDto>>(TitulosRoutes.ConsultarBoletosPagador, query);
        }

        /// <summary>
        /// As with EnviarTituloAsync, the id goes in the body, but only the non-generic outcome is
        /// returned.
        /// </summary>
        public async Task<IResponse> BaixarTituloAsync(int id)
        {
            return await PostResponseAsync(TitulosRoutes.BaixarTitulo, id);
        }

        public async Task<IResponse<List<TituloImpressaoDto>>> ImprimirTitulosNaoImpressosAsync()
        {
            // A parameterless GET, so which titles count as not yet printed is decided entirely by
            // the route.
            return await GetResponseAsync<List<TituloImpressaoDto>>(TitulosRoutes.ImprimirTitulosNaoImpressos);
        }

        public async Task<IResponse> AtribuirContrato( AtribuirContratoCommand req)
        {
            return await PostResponseAsync(TitulosRoutes.AtribuirContrato, req);
        }

        public async Task<IResponse> AlterarVencimentoAsync(AlterarVencimentoCommand command)
        {
            return await PostResponseAsync(TitulosRoutes.AlterarVencimentoFatura, command);
        }

        /// <summary>
        /// The id array is the POST body, and callers get only the outcome, with no updated titles
        /// returned.
        /// </summary>
        public async Task<IResponse> MarcarFaturasComoImpressasAsync(int[] ids)
        {
            return await PostResponseAsync(TitulosRoutes.MarcarFaturasComoImpressas, ids);
        }
    }
}
