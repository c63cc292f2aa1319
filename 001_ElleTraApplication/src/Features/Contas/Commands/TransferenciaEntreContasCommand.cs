/*
 * Defines a command carrying a TransferenciaRequest for moving money between accounts. Its handler
 * does not read the request or touch the database. It always answers with a failed response whose
 * message says the feature will be available soon.
 */
using Microsoft.Extensions.Logging;
using ElleTra.Application.Interfaces.Context;
using ElleTra.Application.Interfaces.Services;
using ElleTra.Application.Models.Requests;
using ElleTra.Shared.Wrapper;
using AutoMapper;
using MediatR;

namespace ElleTra.Application.Features.Contas.Commands;

public class TransferenciaEntreContasCommand : IRequest<IResponse>
{
    public TransferenciaRequest Request { get; init; }

    public TransferenciaEntreContasCommand(TransferenciaRequest request)
    {
        Request = request;
    }
}

internal class TransferenciaEntreContasHandler(ICacheService cacheService, IMapper mapper, IElleTraContext repo, ILogger<TransferenciaEntreContasHandler> logger)
    : RepoMapperCacheHandler(cacheService, mapper, repo, logger), IRequestHandler<TransferenciaEntreContasCommand, IResponse>
{
    /// <summary>
    /// Every call returns the same failure, whatever request is passed.
    /// </summary>
    public async Task<IResponse> Handle(TransferenciaEntreContasCommand request, CancellationToken cancellationToken)
    {
        return await Response.FailAsync("Recurso disponível em breve...");
    }
}
