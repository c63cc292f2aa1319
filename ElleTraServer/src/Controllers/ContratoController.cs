/*
 * Reads a Contrato by id or by numeroInstalacao and saves a ContratoDto, each through MediatR,
 * returning the result in HTTP 200 to authenticated callers.
 */
using MediatR;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using ElleTra.Application.Features.Contratos.Commands;
using ElleTra.Application.Features.Contratos.Queries;
using ElleTra.Application.Models.DTOs;
using ElleTra.Infra.Shared.Routes;

namespace ElleTra.Server.Controllers
{
    [Authorize]
    public class ContratoController(IMediator mediator) : ControllerBase
    {
        [HttpGet(ContratoRoutes.Obter)]
        public async Task<IActionResult> Obter(int id) => Ok(await mediator.Send(new ObterContratoQuery(id)));

        /// <summary>
        /// numeroInstalacao is a string, bound from the route if the template names it and
        /// otherwise from the query string. It reaches the query unchanged, so leading zeros
        /// survive.
        /// </summary>
        [HttpGet(ContratoRoutes.ObterContratoInstalacao)]
        public async Task<IActionResult> ObterContratoInstalacao(string numeroInstalacao) => Ok(await mediator.Send(new ObterContratoInstalacaoQuery { NumeroInstalacao = numeroInstalacao }));

        [HttpPost(ContratoRoutes.Salvar)]
        public async Task<IActionResult> Salvar([FromBody] ContratoDto model) => Ok(await mediator.Send(new AddEditContratoCommand { Model = model }));
    }
}
