/*
 * Returns the configuration record through the cache under the "get-configs" key, the same key
 * AddEditConfigsHandler clears after a save. On a cache miss it runs the delegate, which reads the
 * first configuration row with only its logo image loaded and without change tracking. The result
 * is stored with an expiry 30 days from the moment it is set.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using ElleTra.Application.Interfaces.Context;
using ElleTra.Application.Interfaces.Services;
using ElleTra.Domain.Entities;
using System;
using System.Linq;
using System.Threading.Tasks;
using AutoMapper;
using MediatR;

namespace ElleTra.Application.Features.Configs.Queries;

public class ObterConfigsQuery : IRequest<Config>
{
}

internal class ObterConfigsHandler(ICacheService cacheService, IMapper mapper, IElleTraContext repo, ILogger<ObterConfigsHandler> logger) : RepoMapperCacheHandler(cacheService, mapper, repo, logger), IRequestHandler<ObterConfigsQuery, Config>
{
    public async Task<Config> Handle(ObterConfigsQuery request, CancellationToken cancellationToken)
    {
        Func<Task<Config>> func = () => repo.Configs.Include(x => x.LogoEmpresa).AsNoTracking().FirstOrDefaultAsync();
        return await cacheService.GetOrSetDataAsync<Config>("get-configs", func, DateTimeOffset.Now.AddDays(30));
    }
}
