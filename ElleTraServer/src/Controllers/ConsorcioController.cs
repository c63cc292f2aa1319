/*
 * Lists, saves and deletes Consorcio records for authenticated callers by turning each HTTP call
 * into a MediatR request and returning the handler's result with HTTP 200. The paginated list
 * posts its query as the body, and the delete takes the id from the route.
 */
using MediatR;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using ElleTra.Application.Features.Consorcios.Commands;
using ElleTra.Application.Features.Consorcios.Queries;
using ElleTra.Application.Models.DTOs;
using ElleTra.Infra.Shared.Routes;

namespace ElleTra.Server.Controllers
{
    [Authorize]
    public class ConsorcioController(IMediator mediator) : ControllerBase
    {
        [HttpPost(ConsorcioRoutes.Paginados)]
        public async Task<IActionResult> Paginados([FromBody] ConsorciosPaginadosQuery query) => Ok(await mediator.Send(query));

        [HttpGet(ConsorcioRoutes.ObterTodos)]
        public async Task<IActionResult> ObterTodos() => Ok(await mediator.Send(new TodosConsorciosQuery()));

        [HttpPost(ConsorcioRoutes.Salvar)]
        public async Task<IActionResult> Salvar([FromBody] ConsorcioDto model) => Ok(await mediator.Send(new AddEditConsorcioCommand { Model = model }));

        [HttpDelete(ConsorcioRoutes.Excluir)]
        public async Task<IActionResult> Excluir(int id) => Ok(await mediator.Send(new ExcluirConsorcioCommand(id)));
    }
}
