/*
 * Answers address lookups through MediatR, returning each result with HTTP 200 to authenticated
 * callers. The lookups are a search by cep, the Uf list, and Municipio lists by Uf, both plain and
 * paged.
 */
using MediatR;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using ElleTra.Application.Features.Localidades.Queries;
using ElleTra.Infra.Shared.Routes;

namespace ElleTra.Server.Controllers
{
    [Authorize]
    public class EnderecosController(IMediator mediator) : ControllerBase
    {
        /// <summary>
        /// The cep string goes to BuscaCepQuery exactly as received. This action neither strips
        /// punctuation nor checks its length.
        /// </summary>
        [HttpGet(EnderecosRoutes.GetEndByCep)]
        public async Task<IActionResult> GetEndByCep(string cep) => Ok(await mediator.Send(new BuscaCepQuery(cep)));

        [HttpGet(EnderecosRoutes.GetAllUfs)]
        public async Task<IActionResult> GetAllUfs() => Ok(await mediator.Send(new GetUfsQuery()));

        [HttpGet(EnderecosRoutes.GetMunicipiosByUfId)]
        public async Task<IActionResult> GetMunicipiosByUfId(int ufId) => Ok(await mediator.Send(new GetMunicipiosPorUfIdQuery(ufId)));

        [HttpPost(EnderecosRoutes.GetMunicipiosByUfIdPagindados)]
        public async Task<IActionResult> GetMunicipiosByUfIdPagindados([FromBody] GetMunicipiosPorUfIdPaginadosQuery query) => Ok(await mediator.Send(query));
    }
}
