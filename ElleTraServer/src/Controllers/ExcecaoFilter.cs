using ElleTra.Shared.Wrapper;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Filters;

namespace ElleTra.Server.Controllers;

/// <summary>
/// An exception thrown by a handler reaches the client as a failed Response (HTTP 200) with the
/// exception's message, as every other business answer.
/// </summary>
public class ExcecaoFilter(ILogger<ExcecaoFilter> logger) : IExceptionFilter
{
    public void OnException(ExceptionContext context)
    {
        logger.LogError(context.Exception, "Erro em {Path}", context.HttpContext.Request.Path);
        context.Result = new OkObjectResult(Response.Fail(context.Exception.Message));
        context.ExceptionHandled = true;
    }
}
