/*
 * Routes the CarteiraCobranca endpoints to MediatR handlers for authenticated callers. Reads and
 * the delete build their request from the route id. Saves, image and certificate edits and the
 * webhook calls bind the request object straight from the JSON body. Each answer is the handler's
 * result inside HTTP 200, so callers must check the result's success flag rather than the status
 * code.
 */
using MediatR;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using ElleTra.Application.Features.CarteirasCobranca.Commands;
using ElleTra.Application.Features.CarteirasCobranca.Commands.ConfigWebhook;
using ElleTra.Application.Features.CarteirasCobranca.Commands.RemoveWebhook;
using ElleTra.Application.Features.CarteirasCobranca.Queries;
using ElleTra.Application.Models.DTOs;
using ElleTra.Infra.Shared.Routes;

namespace ElleTra.Server.Controllers
{
    [Authorize]
    public class CarteiraCobrancaController(IMediator mediator) : ControllerBase
    {
        /// <summary>
        /// The handler throws "Recurso estará disponível em breve..."; the exception filter turns
        /// it into a failed Response.
        /// </summary>
        [HttpDelete(CarteiraCobrancaRoutes.Remover)]
        public async Task<IActionResult> Remover(int id) => Ok(await mediator.Send(new ExcluirCarteiraCobrancaCommand(id)));

        [HttpGet(CarteiraCobrancaRoutes.Obter)]
        public async Task<IActionResult> Obter(int id) => Ok(await mediator.Send(new CarteiraCobrancaPorIdQuery(id)));

        [HttpGet(CarteiraCobrancaRoutes.ObterTodos)]
        public async Task<IActionResult> ObterTodos() => Ok(await mediator.Send(new TodasCarteirasCobrancaQuery()));

        /// <summary>
        /// Paging and filter settings arrive as the JSON body, so this read uses POST rather than
        /// GET.
        /// </summary>
        [HttpPost(CarteiraCobrancaRoutes.ObterPaginados)]
        public async Task<IActionResult> ObterPaginados([FromBody] CarteirasCobrancaPaginadasQuery query) => Ok(await mediator.Send(query));

        /// <summary>
        /// The DTO is wrapped as the command's Model, and nothing is checked here before the
        /// handler sees it.
        /// </summary>
        [HttpPost(CarteiraCobrancaRoutes.Salvar)]
        public async Task<IActionResult> Salvar([FromBody] CarteiraCobrancaDto model) => Ok(await mediator.Send(new AddEditCarteiraCobrancaCommand { Model = model }));

        /// <summary>
        /// This action and the Edit actions after it take their commands exactly as posted, so the
        /// client's JSON property names must match the command types.
        /// </summary>
        [HttpPost(CarteiraCobrancaRoutes.EditCertificadoEfi)]
        public async Task<IActionResult> EditCertificadoEfi([FromBody] AddEditCertificadoEfiCommand command) => Ok(await mediator.Send(command));

        [HttpPost(CarteiraCobrancaRoutes.EditImagenFundoEndBoleto)]
        public async Task<IActionResult> EditImagenFundoEndBoleto([FromBody] EditImagemFundoEndBoletoCartCobCommand command) => Ok(await mediator.Send(command));

        [HttpPost(CarteiraCobrancaRoutes.EditImagenParaUsoCorreios)]
        public async Task<IActionResult> EditImagenParaUsoCorreios([FromBody] EditImagemParaUsoCorreiosCartCobCommand command) => Ok(await mediator.Send(command));

        [HttpPost(CarteiraCobrancaRoutes.EditLogoBoleto)]
        public async Task<IActionResult> EditLogoBoleto([FromBody] EditLogoBoletoCommand command) => Ok(await mediator.Send(command));

        [HttpPost(CarteiraCobrancaRoutes.EditSeloMalaDireta)]
        public async Task<IActionResult> EditSeloMalaDireta([FromBody] EditSeloMalaDiretaCartCobCommand command) => Ok(await mediator.Send(command));

        /// <summary>
        /// Like the paginated read, this query is a POST so that its parameters can travel in the
        /// body.
        /// </summary>
        [HttpPost(CarteiraCobrancaRoutes.GetWebhooks)]
        public async Task<IActionResult> GetWebhooks([FromBody] GetWebhooksQuery query) => Ok(await mediator.Send(query));

        [HttpPost(CarteiraCobrancaRoutes.ConfigWebhook)]
        public async Task<IActionResult> ConfigWebhook([FromBody] ConfigWebhookCommand command) => Ok(await mediator.Send(command));

        [HttpPost(CarteiraCobrancaRoutes.RemoveWebhook)]
        public async Task<IActionResult> RemoveWebhook([FromBody] RemoveWebhookCommand command) => Ok(await mediator.Send(command));
    }
}
