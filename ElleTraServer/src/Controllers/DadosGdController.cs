/*
 * Saves, pages and bulk-imports DadoGeracaoDistribuida records by forwarding each body to a
 * MediatR request and answering authenticated callers with HTTP 200.
 */
using MediatR;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using ElleTra.Application.Features.DadosGeracaoDistribuida.Commands;
using ElleTra.Application.Features.DadosGeracaoDistribuida.Queries;
using ElleTra.Application.Models.DTOs;
using ElleTra.Infra.Shared.Routes;

namespace ElleTra.Server.Controllers
{
    [Authorize]
    public class DadosGdController(IMediator mediator) : ControllerBase
    {
        [HttpPost(DadosGdRoutes.Salvar)]
        public async Task<IActionResult> Salvar([FromBody] DadoGeracaoDistribuidaDto dado) => Ok(await mediator.Send(new AddEditDadoGDCommand { Dado = dado }));

        [HttpPost(DadosGdRoutes.Paginados)]
        public async Task<IActionResult> Paginados([FromBody] DadosGeracaoPaginadosQuery query) => Ok(await mediator.Send(query));

        /// <summary>
        /// The whole posted JSON array goes into one command, so an import of any size is a single
        /// request. An empty array still reaches the handler as an empty list.
        /// </summary>
        [HttpPost(DadosGdRoutes.ImportarGDCemig)]
        public async Task<IActionResult> ImportarGDCemig([FromBody] List<DadoGeracaoDistribuidaDto> dados) => Ok(await mediator.Send(new ImportarGDCemigCommand { Dados = dados }));
    }
}
