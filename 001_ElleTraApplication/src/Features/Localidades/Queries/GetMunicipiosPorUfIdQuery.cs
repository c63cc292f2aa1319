/*
 * Returns all municipalities of one state (UfId) as MunicipioDto. The rows are read through the
 * cache service under a key that embeds the state id, with an expiry 30 days from the current
 * time. The database query in the lambda runs only when the cache service calls it to fill that
 * entry.
 */
using AutoMapper;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using ElleTra.Application.Extentions;
using ElleTra.Application.Interfaces.Context;
using ElleTra.Application.Interfaces.Services;
using ElleTra.Application.Models.DTOs;
using ElleTra.Shared.Wrapper;

namespace ElleTra.Application.Features.Localidades.Queries;

public class GetMunicipiosPorUfIdQuery : IRequest<IResponse<List<MunicipioDto>>>
{
    public int UfId { get; set; }

    public GetMunicipiosPorUfIdQuery(int id)
    {
        UfId = id;
    }
}

internal class GetMunipiciosPorUfIdHandler(ICacheService cacheService, IMapper mapper, IElleTraContext repo, ILogger<GetMunipiciosPorUfIdHandler> logger) : RepoMapperCacheHandler(cacheService, mapper, repo, logger), IRequestHandler<GetMunicipiosPorUfIdQuery, IResponse<List<MunicipioDto>>>
{
    public async Task<IResponse<List<MunicipioDto>>> Handle(GetMunicipiosPorUfIdQuery request, CancellationToken cancellationToken)
    {
        // The {0} placeholder takes UfId, which gives each state its own cache entry, for example
        // "get-municipios-by-uf.35".
        var municipios = await cacheService.GetOrSetDataAsync("get-municipios-by-uf.{0}".FormatWithValues(request.UfId), async () =>
        {
            return await repo.Municipios.AsNoTracking().Where(x => x.UfId == request.UfId)
                              .ToListAsync();
        }, DateTimeOffset.Now.AddDays(30));

        return await Response<List<MunicipioDto>>.SuccessAsync(mapper.Map<List<MunicipioDto>>(municipios));
    }
}
