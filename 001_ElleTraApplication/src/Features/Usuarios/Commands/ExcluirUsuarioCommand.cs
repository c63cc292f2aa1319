/*
 * Declares a delete request that carries a user Id and the partial handler class registered for
 * it. The handler's constructor only passes the cache service, mapper, context and logger to
 * RepoMapperCacheHandler.
 */
using AutoMapper;
using MediatR;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using ElleTra.Application.Interfaces.Context;
using ElleTra.Application.Interfaces.Services;
using ElleTra.Domain.Entities;
using ElleTra.Shared.Wrapper;

namespace ElleTra.Application.Features.Usuarios.Commands
{
    /// <summary>
    /// The positional parameter makes Id an init-only property.
    /// </summary>
    public record ExcluirUsuarioCommand(int Id) : IRequest<IResponse>;


    internal partial class ExcluirUsuarioHandler : RepoMapperCacheHandler,
        IRequestHandler<ExcluirUsuarioCommand, IResponse>
    {
        public ExcluirUsuarioHandler(
            ICacheService cacheService,
            IMapper mapper,
            IElleTraContext repo,
            ILogger<ExcluirUsuarioHandler> logger) : base(cacheService, mapper, repo, logger)
        {
        }
    }
}
