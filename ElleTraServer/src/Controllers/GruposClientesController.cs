/*
 * Provides read, paging, full-list, save and delete calls for GrupoCliente records, all for
 * authenticated callers. Each call builds or binds a MediatR request, awaits the handler and
 * returns its result with HTTP 200.
 */
using MediatR;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using ElleTra.Application.Features.GruposClientes.Commands;
using ElleTra.Application.Features.GruposClientes.Queries;
using ElleTra.Application.Models.DTOs;
using ElleTra.Infra.Shared.Routes;

namespace ElleTra.Server.Controllers
{
    [Authorize]
    public class GruposClientesController(IMediator mediator) : ControllerBase
    {
        [HttpGet(GruposClientesRoutes.Obter)]
        public async Task<IActionResult> Obter(int id) => Ok(await mediator.Send(new ObterGrupoClienteQuery(id)));

        [HttpPost(GruposClientesRoutes.ObterPaginados)]
        public async Task<IActionResult> ObterPaginados([FromBody] GruposClientesPaginadosQuery query) => Ok(await mediator.Send(query));

        [HttpGet(GruposClientesRoutes.ObterTodos)]
        public async Task<IActionResult> ObterTodos() => Ok(await mediator.Send(new GetGruposClientesQuery()));

        /// <summary>
        /// Adding and editing share this one action and command. The DTO is wrapped as Model
        /// without any check here.
        /// </summary>
        [HttpPost(GruposClientesRoutes.Save)]
        public async Task<IActionResult> Save([FromBody] GrupoClienteDto model) => Ok(await mediator.Send(new AddEditGrupoClienteCommand { Model = model }));

        [HttpDelete(GruposClientesRoutes.Excluir)]
        public async Task<IActionResult> Excluir(int id) => Ok(await mediator.Send(new ExcluirGrupoClienteCommand(id)));
    }
}
