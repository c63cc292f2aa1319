/*
 * Exposes the Banco records over HTTP to authenticated callers. Each action forwards a MediatR
 * request built from the route id or the request body. It wraps whatever the handler returns in
 * HTTP 200, so success or failure travels inside the returned object.
 */
using System.Text.Json;
using MediatR;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Options;
using ElleTra.Application.Features.Bancos.Commands;
using ElleTra.Application.Features.Bancos.Queries;
using ElleTra.Application.Models.DTOs;
using ElleTra.Infra.Shared.Routes;

namespace ElleTra.Server.Controllers
{
    [Authorize]
    public class BancosController(IMediator mediator, IOptions<JsonOptions> jsonOptions) : ControllerBase
    {
        [HttpPost(BancosRoutes.Paginados)]
        public async Task<IActionResult> Paginados([FromBody] BancosPaginadosQuery query) => Ok(await mediator.Send(query));

        [HttpGet(BancosRoutes.ObterTodos)]
        public async Task<IActionResult> ObterTodos() => Ok(await mediator.Send(new TodosBancosQuery()));

        [HttpGet(BancosRoutes.ObterPorId)]
        public async Task<IActionResult> ObterPorId(int id) => Ok(await mediator.Send(new BancoPorIdQuery(id)));

        /// <summary>
        /// BancoManager posts both a BancoDto and a DefinirLogoBancoCommand here; only the logo
        /// command carries bancoId.
        /// </summary>
        [HttpPost(BancosRoutes.Save)]
        public async Task<IActionResult> Save([FromBody] JsonElement body)
        {
            // Taking the options MVC itself binds with keeps property naming and casing the same
            // as for the typed actions.
            var options = jsonOptions.Value.JsonSerializerOptions;
            // The match is case-insensitive. {"bancoId": 3, ...} goes to the logo command, while
            // {"id": 3, ...}, an array or a JSON null falls through to the BancoDto path below.
            if (body.ValueKind == JsonValueKind.Object
                && body.EnumerateObject().Any(p => p.Name.Equals(nameof(DefinirLogoBancoCommand.BancoId), StringComparison.OrdinalIgnoreCase)))
            {
                return Ok(await mediator.Send(body.Deserialize<DefinirLogoBancoCommand>(options)));
            }
            return Ok(await mediator.Send(new AddEditBancoCommand { Model = body.Deserialize<BancoDto>(options) }));
        }

        [HttpDelete(BancosRoutes.Excluir)]
        public async Task<IActionResult> Excluir(int id) => Ok(await mediator.Send(new ExcluirBancoCommand(id)));
    }
}
