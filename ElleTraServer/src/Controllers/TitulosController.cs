/*
 * Exposes the Titulo operations as MediatR calls answered with HTTP 200 to authenticated callers.
 * They cover paging, issuing from a prospect or a single EmitirFaturaCommand, printing, marking as
 * printed, sending, BaixarTitulo, AlterarVencimentoFatura, AtribuirContrato and the boleto
 * lookups. The requests come from the Faturas, Titulos and Instalacoes features, so not every
 * handler sits under Titulos.
 */
using MediatR;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using ElleTra.Application.Features.Faturas.Commands;
using ElleTra.Application.Features.Faturas.Queries;
using ElleTra.Application.Features.Instalacoes.Commands;
using ElleTra.Application.Features.Titulos.Commands;
using ElleTra.Application.Features.Titulos.Queries;
using ElleTra.Application.Models.DTOs;
using ElleTra.Infra.Shared.Routes;

namespace ElleTra.Server.Controllers
{
    [Authorize]
    public class TitulosController(IMediator mediator) : ControllerBase
    {
        [HttpPost(TitulosRoutes.ObterPaginados)]
        public async Task<IActionResult> ObterPaginados([FromBody] TitulosPaginadosQuery query) => Ok(await mediator.Send(query));

        [HttpPost(TitulosRoutes.GerarFaturamentoPorProspecto)]
        public async Task<IActionResult> GerarFaturamentoPorProspecto([FromBody] ProspectoCobrancaDto prospecto) => Ok(await mediator.Send(new EmitirFaturasPorPropectoCommand { Prospecto = prospecto }));

        /// <summary>
        /// [FromBody] int[] expects a bare JSON array such as [12, 15, 20], not an object with an
        /// ids property. The same holds for the marking and sending actions below.
        /// </summary>
        [HttpPost(TitulosRoutes.ImprimirTitulos)]
        public async Task<IActionResult> ImprimirTitulos([FromBody] int[] ids) => Ok(await mediator.Send(new ImprimirTitulosQuery { Ids = ids }));

        [HttpGet(TitulosRoutes.ImprimirTitulosNaoImpressos)]
        public async Task<IActionResult> ImprimirTitulosNaoImpressos() => Ok(await mediator.Send(new ImprimirTitulosNaoImpressosQuery()));

        [HttpPost(TitulosRoutes.MarcarFaturasComoImpressas)]
        public async Task<IActionResult> MarcarFaturasComoImpressas([FromBody] int[] ids) => Ok(await mediator.Send(new MarcarFaturasComoImpressasCommand { TitulosIds = ids }));

        [HttpPost(TitulosRoutes.EnviarTitulos)]
        public async Task<IActionResult> EnviarTitulos([FromBody] int[] ids) => Ok(await mediator.Send(new EnviarBoletosCommand { TitulosIds = ids }));

        /// <summary>
        /// The whole body here and in BaixarTitulo is a bare JSON number such as 42. A body of
        /// {"id": 42} will not bind to id.
        /// </summary>
        [HttpPost(TitulosRoutes.EnviarTitulo)]
        public async Task<IActionResult> EnviarTitulo([FromBody] int id) => Ok(await mediator.Send(new EnviarTituloCommand { TituloId = id }));

        [HttpPost(TitulosRoutes.EmitirFatura)]
        public async Task<IActionResult> EmitirFatura([FromBody] EmitirFaturaCommand command) => Ok(await mediator.Send(command));

        [HttpPost(TitulosRoutes.BaixarTitulo)]
        public async Task<IActionResult> BaixarTitulo([FromBody] int id) => Ok(await mediator.Send(new BaixarFaturaCommand { Id = id }));

        [HttpPost(TitulosRoutes.AlterarVencimentoFatura)]
        public async Task<IActionResult> AlterarVencimentoFatura([FromBody] AlterarVencimentoCommand command) => Ok(await mediator.Send(command));

        /// <summary>
        /// AtribuirContratoCommand comes from the Instalacoes feature, although it is served on a
        /// Titulos route.
        /// </summary>
        [HttpPost(TitulosRoutes.AtribuirContrato)]
        public async Task<IActionResult> AtribuirContrato([FromBody] AtribuirContratoCommand command) => Ok(await mediator.Send(command));

        /// <summary>
        /// nossoNumero is an int. This controller does not reject invalid model state, so a value
        /// that fails to parse reaches the query as 0.
        /// </summary>
        [HttpGet(TitulosRoutes.ConsultarBoletoSicoob)]
        public async Task<IActionResult> ConsultarBoletoSicoob(int nossoNumero) => Ok(await mediator.Send(new ConsultarBoletoSicoobQuery { NossoNumero = nossoNumero }));

        [HttpPost(TitulosRoutes.ConsultarBoletosPagador)]
        public async Task<IActionResult> ConsultarBoletosPagador([FromBody] BoletosPagadorQuery query) => Ok(await mediator.Send(query));
    }
}
