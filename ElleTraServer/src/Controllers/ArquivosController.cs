using MediatR;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using ElleTra.Application.Features.Arquivos.Queries;
using ElleTra.Infra.Shared.Routes;

namespace ElleTra.Server.Controllers
{
    [Authorize]
    public class ArquivosController(IMediator mediator) : ControllerBase
    {
        /// <summary>
        /// Used as &lt;img src&gt;, which sends no bearer header: anonymous, and the raw bytes with
        /// their content type instead of the Response envelope.
        /// </summary>
        [AllowAnonymous]
        [HttpGet(ArquivosRoutes.GetBytesById)]
        public async Task<IActionResult> GetBytesById(int id)
        {
            var result = await mediator.Send(new GetImageFileByIdQuery(id));
            if (!result.Succeeded || result.Data?.Bytes is null)
            {
                return Ok(result);
            }
            return File(result.Data.Bytes, result.Data.ContentType);
        }
    }
}
