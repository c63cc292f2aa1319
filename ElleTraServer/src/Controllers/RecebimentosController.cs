/*
 * Serves the paged Recebimento list and the Recebimento report through MediatR, answering
 * authenticated callers with HTTP 200. Both are POSTs whose body carries the filters.
 */
using MediatR;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using ElleTra.Application.Features.Recebimentos.Queries;
using ElleTra.Application.Models.Requests;
using ElleTra.Infra.Shared.Routes;

namespace ElleTra.Server.Controllers
{
    [Authorize]
    public class RecebimentosController(IMediator mediator) : ControllerBase
    {
        [HttpPost(RecebimentosRoutes.Paginados)]
        public async Task<IActionResult> Paginados([FromBody] RecebimentosPaginadosQuery query) => Ok(await mediator.Send(query));

        /// <summary>
        /// The report request is wrapped as the query's Model instead of being posted as the query
        /// itself.
        /// </summary>
        [HttpPost(RecebimentosRoutes.RelatorioRecebimentos)]
        public async Task<IActionResult> RelatorioRecebimentos([FromBody] RelatorioRecebimentosRequest request) => Ok(await mediator.Send(new RelatorioRecebimentosQuery { Model = request }));
    }
}
