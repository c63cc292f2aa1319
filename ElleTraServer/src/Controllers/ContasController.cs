/*
 * Turns each Conta and caixa route into a MediatR request and returns the handler's result with
 * HTTP 200, for authenticated callers only. Reads by id and the delete use the route id. The caixa
 * operations from FecharCaixa on receive a request DTO in the body and pass it on without looking
 * inside, so no amount is checked in this class.
 */
using MediatR;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using ElleTra.Application.Features.Contas.Commands;
using ElleTra.Application.Features.Contas.Queries;
using ElleTra.Application.Models.DTOs;
using ElleTra.Application.Models.Requests;
using ElleTra.Infra.Shared.Routes;

namespace ElleTra.Server.Controllers
{
    [Authorize]
    public class ContasController(IMediator mediator) : ControllerBase
    {
        [HttpPost(ContaRoutes.ObterContasPaginadas)]
        public async Task<IActionResult> ObterContasPaginadas([FromBody] ContasPaginadasQuery query) => Ok(await mediator.Send(query));

        /// <summary>
        /// Conta and caixa lists come from separate queries, both paged and both posted with their
        /// settings in the body.
        /// </summary>
        [HttpPost(ContaRoutes.ObterCaixasPaginados)]
        public async Task<IActionResult> ObterCaixasPaginados([FromBody] CaixasPaginadosQuery query) => Ok(await mediator.Send(query));

        [HttpGet(ContaRoutes.ObterContas)]
        public async Task<IActionResult> ObterContas() => Ok(await mediator.Send(new TodasContasQuery()));

        [HttpGet(ContaRoutes.ObterCaixas)]
        public async Task<IActionResult> ObterCaixas() => Ok(await mediator.Send(new TodosCaixasQuery()));

        [HttpGet(ContaRoutes.Obter)]
        public async Task<IActionResult> Obter(int id) => Ok(await mediator.Send(new ContaPorIdQuery(id)));

        [HttpPost(ContaRoutes.Salvar)]
        public async Task<IActionResult> Salvar([FromBody] ContaDto model) => Ok(await mediator.Send(new AddEditContaCommand { Model = model }));

        [HttpDelete(ContaRoutes.Excluir)]
        public async Task<IActionResult> Excluir(int id) => Ok(await mediator.Send(new ExcluirContaCommand(id)));

        /// <summary>
        /// ContaManager posts a JSON null here; the desk comes from the signed-in user, so no body
        /// is bound.
        /// </summary>
        [HttpPost(ContaRoutes.AbrirCaixa)]
        public async Task<IActionResult> AbrirCaixa() => Ok(await mediator.Send(new AbrirCaixaCommand()));

        /// <summary>
        /// From here down, each request body is passed whole into its command's constructor rather
        /// than set as a property.
        /// </summary>
        [HttpPost(ContaRoutes.FecharCaixa)]
        public async Task<IActionResult> FecharCaixa([FromBody] FecharCaixaRequest request) => Ok(await mediator.Send(new FecharCaixaCommand(request)));

        [HttpPost(ContaRoutes.AjustarTroco)]
        public async Task<IActionResult> AjustarTroco([FromBody] AjusteTrocoRequest request) => Ok(await mediator.Send(new AjustarTrocoCommand(request)));

        [HttpPost(ContaRoutes.Sangria)]
        public async Task<IActionResult> Sangria([FromBody] SangriaCaixaRequest request) => Ok(await mediator.Send(new SangrarCaixaCommand(request)));

        /// <summary>
        /// The TransferenciaRequest carries both sides of the transfer into
        /// TransferenciaEntreContasCommand as one object. The controller never reads its fields.
        /// </summary>
        [HttpPost(ContaRoutes.Tranferencia)]
        public async Task<IActionResult> Tranferencia([FromBody] TransferenciaRequest request) => Ok(await mediator.Send(new TransferenciaEntreContasCommand(request)));
    }
}
