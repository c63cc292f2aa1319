/*
 * Provides read, delete, paging, full-list and save calls for GrupoUsuario records, all for
 * authenticated callers. Each call builds or binds a MediatR request, awaits the handler and
 * returns its result with HTTP 200.
 */
using MediatR;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using ElleTra.Application.Features.GruposUsuarios.Commands;
using ElleTra.Application.Features.GruposUsuarios.Queries;
using ElleTra.Application.Models.DTOs;
using ElleTra.Infra.Shared.Routes;

namespace ElleTra.Server.Controllers
{
    [Authorize]
    public class GruposUsuariosController(IMediator mediator) : ControllerBase
    {
        [HttpGet(GruposUsuariosRoutes.Obter)]
        public async Task<IActionResult> Obter(int id) => Ok(await mediator.Send(new GrupoUsuarioPorIdQuery(id)));

        [HttpDelete(GruposUsuariosRoutes.Remover)]
        public async Task<IActionResult> Remover(int id) => Ok(await mediator.Send(new ExcluirGrupoUsuarioCommand(id)));

        [HttpPost(GruposUsuariosRoutes.ObterPaginados)]
        public async Task<IActionResult> ObterPaginados([FromBody] GruposUsuariosPaginadosQuery query) => Ok(await mediator.Send(query));

        [HttpGet(GruposUsuariosRoutes.ObterTodos)]
        public async Task<IActionResult> ObterTodos() => Ok(await mediator.Send(new TodosGruposUsuariosQuery()));

        /// <summary>
        /// TokenController builds role claims from the user's GrupoUsuario Permissoes when it
        /// issues a token. Changes saved here therefore show up only in tokens issued afterwards.
        /// </summary>
        [HttpPost(GruposUsuariosRoutes.Save)]
        public async Task<IActionResult> Save([FromBody] GrupoUsuarioDto model) => Ok(await mediator.Send(new AddEditGrupoUsuarioCommand { Model = model }));
    }
}
