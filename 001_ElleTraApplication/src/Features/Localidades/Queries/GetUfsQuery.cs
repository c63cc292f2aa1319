/*
 * Returns every state (Uf) as UfDto, read through the cache under a single fixed key with an
 * expiry 30 days from the current time.
 */
using AutoMapper;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using ElleTra.Application.Interfaces.Context;
using ElleTra.Application.Interfaces.Services;
using ElleTra.Application.Models.DTOs;
using ElleTra.Shared.Wrapper;

namespace ElleTra.Application.Features.Localidades.Queries;

public class GetUfsQuery : IRequest<IResponse<List<UfDto>>>
{

}
internal class GetUfsHandler(ICacheService cacheService, IMapper mapper, IElleTraContext repo, ILogger<GetUfsHandler> logger) : RepoMapperCacheHandler(cacheService, mapper, repo, logger), IRequestHandler<GetUfsQuery, IResponse<List<UfDto>>>
{
    public async Task<IResponse<List<UfDto>>> Handle(GetUfsQuery request, CancellationToken cancellationToken)
    {
        var ufs = await cacheService.GetOrSetDataAsync("get-all-ufs", async () =>
        {
            return await repo.Ufs.AsNoTracking().ToListAsync();
        }, DateTimeOffset.Now.AddDays(30));

        // Only the entity list is cached, so the mapping to DTOs runs on every call. This handler
        // uses the synchronous Success factory, unlike its sibling handlers.
        return Response<List<UfDto>>.Success(mapper.Map<List<UfDto>>(ufs));
    }
}
