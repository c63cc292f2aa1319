/*
 * Exposes the user endpoints over HTTP to authenticated callers. Each action hands its input to
 * MediatR as a query or command and wraps the handler's result in Ok. A call that completes
 * therefore always answers 200, and any failure travels inside the body. The GET and DELETE
 * actions share the ObterPorId route and are told apart by HTTP verb alone.
 */
using MediatR;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using ElleTra.Application.Features.Usuarios.Commands;
using ElleTra.Application.Features.Usuarios.Queries;
using ElleTra.Application.Models.DTOs;
using ElleTra.Infra.Shared.Routes;

namespace ElleTra.Server.Controllers
{
    /// <summary>
    /// Set on the class, so it covers every action here; no action is open to anonymous callers.
    /// </summary>
    [Authorize]
    public class UsuarioController(IMediator mediator) : ControllerBase
    {
        /// <summary>
        /// Paging is a POST so the whole query object arrives as a JSON body.
        /// </summary>
        [HttpPost(UsuarioRoutes.Paginados)]
        public async Task<IActionResult> Paginados([FromBody] UsuariosPaginadosQuery query) => Ok(await mediator.Send(query));

        [HttpGet(UsuarioRoutes.ObterPorId)]
        public async Task<IActionResult> ObterPorId(int id) => Ok(await mediator.Send(new UsuarioPorIdQuery(id)));

        /// <summary>
        /// UsuarioManager.ExcluirAsync deletes through the ObterPorId route.
        /// </summary>
        [HttpDelete(UsuarioRoutes.ObterPorId)]
        public async Task<IActionResult> Excluir(int id) => Ok(await mediator.Send(new ExcluirUsuarioCommand(id)));

        [HttpPost(UsuarioRoutes.Save)]
        public async Task<IActionResult> Save([FromBody] UsuarioDto model) => Ok(await mediator.Send(new AddEditUsuarioCommand { Model = model }));

        [HttpPost(UsuarioRoutes.VerificarSenha)]
        public async Task<IActionResult> VerificarSenha([FromBody] VerificarSenhaCommand command) => Ok(await mediator.Send(command));

        [HttpPost(UsuarioRoutes.AlterarSenha)]
        public async Task<IActionResult> AlterarSenha([FromBody] AlterarSenhaUsuarioCommand command) => Ok(await mediator.Send(command));
    }
}
