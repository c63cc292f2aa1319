/*
 * Base for request handlers that holds the cache service, object mapper, data context and logger,
 * set once by the constructor as protected read-only fields that derived handlers use directly.
 */
using AutoMapper;

using Microsoft.Extensions.Logging;

using ElleTra.Application.Interfaces.Context;
using ElleTra.Application.Interfaces.Services;

namespace ElleTra.Application.Features;

internal class RepoMapperCacheHandler
{
    protected readonly ICacheService cacheService;
    protected readonly IMapper mapper;
    protected readonly IElleTraContext repo;
    protected readonly ILogger logger;

    /// <summary>
    /// Derived handlers pass their own ILogger&lt;TDerived&gt;; ILogger&lt;T&gt; is covariant, so
    /// that binds here because each derives from this class.
    /// </summary>
    public RepoMapperCacheHandler(ICacheService cacheService, IMapper mapper, IElleTraContext repo, ILogger<RepoMapperCacheHandler> logger)
    {
        this.cacheService = cacheService;
        this.mapper = mapper;
        this.repo = repo;
        this.logger = logger;
    }
}
