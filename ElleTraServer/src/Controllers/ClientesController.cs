/*
 * Serves the Cliente endpoints through MediatR for authenticated callers. Simple reads and the
 * delete take an id from the route, and lists and filtered searches post their query object as the
 * body. Saves wrap a ClienteDto in AddEditClienteCommand. Results always come back inside HTTP
 * 200.
 */
using MediatR;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using ElleTra.Application.Features.Clientes.Commands.AddEditCliente;
using ElleTra.Application.Features.Clientes.Commands.ExcluirCliente;
using ElleTra.Application.Features.Clientes.Queries;
using ElleTra.Application.Features.Clientes.Queries.GetAddEditCliente;
using ElleTra.Application.Features.Clientes.Queries.GetClienteSelecao;
using ElleTra.Application.Features.Clientes.Queries.GetClientesPaginados;
using ElleTra.Application.Features.Clientes.Queries.GetInstalacoesCliente;
using ElleTra.Application.Models.DTOs;
using ElleTra.Infra.Shared.Routes;

namespace ElleTra.Server.Controllers
{
    [Authorize]
    public class ClientesController(IMediator mediator) : ControllerBase
    {
        [HttpPost(ClientesRoutes.ObterPaginados)]
        public async Task<IActionResult> ObterPaginados([FromBody] GetClientesPaginadosQuery query) => Ok(await mediator.Send(query));

        [HttpPost(ClientesRoutes.ObterContratosPaginados)]
        public async Task<IActionResult> ObterContratosPaginados([FromBody] ClienteContratosPaginadosQuery query) => Ok(await mediator.Send(query));

        /// <summary>
        /// Returns the result of GetAddEditClienteQuery, a different request from the
        /// ObterClienteQuery served on the Excluir route at the end of this class.
        /// </summary>
        [HttpGet(ClientesRoutes.Obter)]
        public async Task<IActionResult> Obter(int id) => Ok(await mediator.Send(new GetAddEditClienteQuery(id)));

        [HttpPost(ClientesRoutes.ObterAssociadosComFiltro)]
        public async Task<IActionResult> ObterAssociadosComFiltro([FromBody] GetClienteSelecaoQuery query) => Ok(await mediator.Send(query));

        [HttpPost(ClientesRoutes.Save)]
        public async Task<IActionResult> Save([FromBody] ClienteDto model) => Ok(await mediator.Send(new AddEditClienteCommand { Model = model }));

        [HttpGet(ClientesRoutes.ObterInstalacoes)]
        public async Task<IActionResult> ObterInstalacoes(int id) => Ok(await mediator.Send(new InstalacoesClienteQuery(id)));

        /// <summary>
        /// Takes the same id and has the same shape as ObterInstalacoes. Only the query type
        /// differs, so any filtering happens in its handler.
        /// </summary>
        [HttpGet(ClientesRoutes.ObterInstalacoesSemContrato)]
        public async Task<IActionResult> ObterInstalacoesSemContrato(int id) => Ok(await mediator.Send(new InstalacoesSemContratoClienteQuery(id)));

        /// <summary>
        /// DELETE and the GET below share this template. Routing picks the action by HTTP verb, so
        /// both can stay on it without an ambiguous match.
        /// </summary>
        [HttpDelete(ClientesRoutes.Excluir)]
        public async Task<IActionResult> Excluir(int id) => Ok(await mediator.Send(new ExcluirClienteCommand { Id = id }));

        /// <summary>
        /// ClienteManager.ObterAsync reads through the Excluir route with GET.
        /// </summary>
        [HttpGet(ClientesRoutes.Excluir)]
        public async Task<IActionResult> ObterCliente(int id) => Ok(await mediator.Send(new ObterClienteQuery(id)));
    }
}
