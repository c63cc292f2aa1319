/*
 * Provides read, full-list, save, paging and delete calls for TipoInstalacao records, all for
 * authenticated callers. Each call builds or binds a MediatR request and returns the handler's
 * result with HTTP 200.
 */
using MediatR;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using ElleTra.Application.Features.TiposInstalacao.Commands;
using ElleTra.Application.Features.TiposInstalacao.Queries;
using ElleTra.Application.Models.DTOs;
using ElleTra.Infra.Shared.Routes;

namespace ElleTra.Server.Controllers
{
    [Authorize]
    public class TipoInstalacaoController(IMediator mediator) : ControllerBase
    {
        [HttpGet(TipoInstalacaoRoutes.Obter)]
        public async Task<IActionResult> Obter(int id) => Ok(await mediator.Send(new TipoInstalacaoEditModelQuery(id)));

        [HttpGet(TipoInstalacaoRoutes.ObterTodos)]
        public async Task<IActionResult> ObterTodos() => Ok(await mediator.Send(new TodosTiposInstalacaoQuery()));

        [HttpPost(TipoInstalacaoRoutes.Salvar)]
        public async Task<IActionResult> Salvar([FromBody] TipoInstalacaoDto model) => Ok(await mediator.Send(new AddEditTipoInstalacaoCommand { Model = model }));

        [HttpPost(TipoInstalacaoRoutes.ObterPaginados)]
        public async Task<IActionResult> ObterPaginados([FromBody] TiposInstalacaoPaginadosQuery query) => Ok(await mediator.Send(query));

        /// <summary>
        /// The route id goes into ExcluirTipoInstalacaoCommand without any check here. Whether
        /// instalacoes still using the type block the delete is decided by the handler.
        /// </summary>
        [HttpDelete(TipoInstalacaoRoutes.Excluir)]
        public async Task<IActionResult> Excluir(int id) => Ok(await mediator.Send(new ExcluirTipoInstalacaoCommand(id)));
    }
}
