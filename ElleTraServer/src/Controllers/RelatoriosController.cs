/*
 * Runs the one report query here by posting its parameters as the body to MediatR, answering
 * authenticated callers with HTTP 200.
 */
using MediatR;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using ElleTra.Application.Features.Relatorios.Queries;
using ElleTra.Infra.Shared.Routes;

namespace ElleTra.Server.Controllers
{
    [Authorize]
    public class RelatoriosController(IMediator mediator) : ControllerBase
    {
        [HttpPost(RelatoriosRoutes.RelatorioInadimplentes)]
        public async Task<IActionResult> RelatorioInadimplentes([FromBody] RelatorioInadimplentesQuery query) => Ok(await mediator.Send(query));
    }
}
