/*
 * Gathers Instalacao reads and edits, usina and consumidora listings, and a prospect query behind
 * MediatR, returning every result with HTTP 200 to authenticated callers. Simple reads and the
 * delete take an id from the route. Lists, consumidora saves and the usina lookup post their
 * request object as the body.
 */
using MediatR;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using ElleTra.Application.Features.Faturas.Queries;
using ElleTra.Application.Features.Instalacoes.Commands;
using ElleTra.Application.Features.Instalacoes.Queries;
using ElleTra.Application.Models.DTOs;
using ElleTra.Infra.Shared.Routes;

namespace ElleTra.Server.Controllers
{
    [Authorize]
    public class InstalacoesController(IMediator mediator) : ControllerBase
    {
        [HttpGet(InstalacoesRoutes.Obter)]
        public async Task<IActionResult> Obter(int id) => Ok(await mediator.Send(new ObterInstalacaoQuery(id)));

        [HttpDelete(InstalacoesRoutes.Excluir)]
        public async Task<IActionResult> Excluir(int id) => Ok(await mediator.Send(new ExcluirInstalacaoCommand(id)));

        [HttpPost(InstalacoesRoutes.Salvar)]
        public async Task<IActionResult> Salvar([FromBody] InstalacaoDto dto) => Ok(await mediator.Send(new AddEditInstalacaoCommand { InstalacaoDto = dto }));

        [HttpPost(InstalacoesRoutes.ObterPaginados)]
        public async Task<IActionResult> ObterPaginados([FromBody] InstalacoesPaginadasQuery query) => Ok(await mediator.Send(query));

        /// <summary>
        /// The prospect query belongs to the Faturas feature even though it is served here.
        /// </summary>
        [HttpPost(InstalacoesRoutes.ObterPropectoFaturas)]
        public async Task<IActionResult> ObterPropectoFaturas([FromBody] ObterProspectoFaturamentoQuery query) => Ok(await mediator.Send(query));

        /// <summary>
        /// usinaId is bound from the route or query string and set on the query's UsinaId. A zero
        /// or unknown id goes to the handler unchanged.
        /// </summary>
        [HttpGet(InstalacoesRoutes.ObterConsumidoras)]
        public async Task<IActionResult> ObterConsumidoras(int usinaId) => Ok(await mediator.Send(new ObterConsumidorasQuery { UsinaId = usinaId }));

        /// <summary>
        /// The client posts SalvarConsumidorasCommand itself as the body, and this action adds
        /// nothing to it.
        /// </summary>
        [HttpPost(InstalacoesRoutes.SalvarConsumidoras)]
        public async Task<IActionResult> SalvarConsumidoras([FromBody] SalvarConsumidorasCommand command) => Ok(await mediator.Send(command));

        [HttpPost(InstalacoesRoutes.ObterUsinasPaginadas)]
        public async Task<IActionResult> ObterUsinasPaginadas([FromBody] UsinasPaginadasQuery query) => Ok(await mediator.Send(query));

        [HttpPost(InstalacoesRoutes.ObterConsumidorasDiponiveisPorUsina)]
        public async Task<IActionResult> ObterConsumidorasDiponiveisPorUsina([FromBody] ConsumidorasDiponiveisPorUsinaQuery query) => Ok(await mediator.Send(query));

        /// <summary>
        /// The plant's id travels in the body, not in the route.
        /// </summary>
        [HttpPost(InstalacoesRoutes.ObterUsinaPorId)]
        public async Task<IActionResult> ObterUsinaPorId([FromBody] ObterUsinaQuery query) => Ok(await mediator.Send(query));
    }
}
