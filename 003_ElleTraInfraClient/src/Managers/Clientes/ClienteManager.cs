/*
 * HTTP client for client records: paged lists of clients and of their contracts, a search-based
 * selection list, installation lists per client, fetch, save and delete. Each method builds its
 * route from ClientesRoutes, filling the {id} placeholder with SmartFormat where needed. It
 * returns the wrapped response from the HttpClientBaseManager get, post or delete helper. Edit
 * screens load an AddEditClienteCommand, while saving posts a ClienteDto.
 */
using SmartFormat;
using ElleTra.Application.Features.Clientes.Commands.AddEditCliente;
using ElleTra.Application.Features.Clientes.Queries.GetClientesPaginados;
using ElleTra.Application.Features.Clientes.Queries.GetClienteSelecao;
using ElleTra.Application.Models.DTOs;
using ElleTra.Infra.Shared.Routes;
using ElleTra.Shared.Wrapper;
using ElleTra.Application.Models;
using ElleTra.Application.Features;
using ElleTra.Infra.Client.Managers.Authentication;
using ElleTra.Infra.Client.Services.Notifications;

namespace ElleTra.Infra.Client.Managers.Clientes
{
    public class ClienteManager : HttpClientBaseManager, IClienteManager
    {
        public ClienteManager(HttpClient httpClient, Microsoft.AspNetCore.Components.NavigationManager navigationManager, IToastNotification toast, IAuthenticationManager authenticationManager)
            : base(httpClient, navigationManager, toast, authenticationManager)
        {
        }
        public async Task<IResponse<ListaPaginada<ClienteDto>>> GetClientesPaginadosAsync(GetClientesPaginadosQuery query)
        {
            return await PostResponseAsync<ListaPaginada<ClienteDto>>(ClientesRoutes.ObterPaginados, query);
        }

        public async Task<IResponse<ListaPaginada<ContratoDto>>> GetClienteContratosPaginadosAsync(BasePagedQuery query)
        {
            return await PostResponseAsync<ListaPaginada<ContratoDto>>(ClientesRoutes.ObterContratosPaginados, query);
        }

        public async Task<IResponse<AddEditClienteCommand>> GetAddEditModelByIdAsync(int id)
        {
            var endPoint = ClientesRoutes.Obter.FormatSmart(new { id = id });
            return await GetResponseAsync<AddEditClienteCommand>(endPoint);
        }

        public async Task<IResponse<List<ClienteSelecaoResult>>> GetClientesSelecaoAsync(string busca)
        {
            // A null route is replaced by an empty string before posting, and the search text is
            // wrapped in a GetClienteSelecaoQuery with Busca set.
            return await PostResponseAsync<List<ClienteSelecaoResult>>(ClientesRoutes.ObterAssociadosComFiltro ?? "",
                new GetClienteSelecaoQuery { Busca = busca });
        }

        public async Task<IResponse<int>> SaveAsync(ClienteDto request)
        {
            return await PostResponseAsync<int>(ClientesRoutes.Save, request);
        }

        public async Task<IResponse<List<InstalacaoDto>>> GetInstalacoesPorClienteId(int clienteId)
        {
            // SmartFormat matches placeholders by property name, so clienteId is passed as id;
            // with clienteId 12, the {id} placeholder is filled with 12.
            return await GetResponseAsync<List<InstalacaoDto>>(ClientesRoutes.ObterInstalacoes.FormatSmart(new { id = clienteId }));
        }
        public async Task<IResponse> ExcluirAsync(int id)
        {
            return await DeleteResponseAsync(ClientesRoutes.Excluir.FormatSmart(new { id = id }));
        }

        public async Task<IResponse<ClienteDto>> ObterAsync(int id)
        {
            return await GetResponseAsync<ClienteDto>(ClientesRoutes.Excluir.FormatSmart(new { id = id }));
        }

        public async Task<IResponse<List<InstalacaoDto>>> GetInstalacoesSemContratoPorClienteId(int clienteId)
        {
            // Uses the same id naming as GetInstalacoesPorClienteId, on the route for
            // installations without a contract.
            return await GetResponseAsync<List<InstalacaoDto>>(ClientesRoutes.ObterInstalacoesSemContrato.FormatSmart(new { id = clienteId }));
        }
    }
}
