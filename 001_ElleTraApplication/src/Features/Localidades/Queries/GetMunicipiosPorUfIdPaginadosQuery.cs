/*
 * Returns one page of municipalities, filtered and sorted by expressions that the caller sends as
 * text. System.Linq.Dynamic.Core parses Busca as a predicate and Ordenacao as an ordering. The
 * total is counted after filtering but before paging, and only then are Skip and Take applied. The
 * handler is nested inside its query class, and the cache service it inherits is not used.
 */
using AutoMapper;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using ElleTra.Application.Extentions;
using ElleTra.Application.Interfaces.Context;
using ElleTra.Application.Interfaces.Services;
using ElleTra.Application.Models;
using ElleTra.Application.Models.DTOs;
using ElleTra.Domain.Entities;
using ElleTra.Shared.Wrapper;
using System.Linq.Dynamic.Core;
using MediatR;

namespace ElleTra.Application.Features.Localidades.Queries;

public class GetMunicipiosPorUfIdPaginadosQuery : BasePagedQuery,  IRequest<IResponse<ListaPaginada<MunicipioDto>>>
{
    internal class GetMunicipiosPorUfIdPaginadosHandler(ICacheService cacheService, IMapper mapper, IElleTraContext repo, ILogger<GetMunicipiosPorUfIdPaginadosHandler> logger) : RepoMapperCacheHandler(cacheService, mapper, repo, logger), IRequestHandler<GetMunicipiosPorUfIdPaginadosQuery, IResponse<ListaPaginada<MunicipioDto>>>
    {
        public async Task<IResponse<ListaPaginada<MunicipioDto>>> Handle(GetMunicipiosPorUfIdPaginadosQuery request, CancellationToken cancellationToken)
        {
            IQueryable<Municipio> query = repo.Municipios.AsNoTracking();

            ListaPaginada<MunicipioDto> ret = new ListaPaginada<MunicipioDto>();

            // Busca is a dynamic LINQ predicate string such as "UfId == 5", so any filter,
            // including one by state, must be written into it.
            if (!string.IsNullOrEmpty(request.Busca))
                query = query.Where(request.Busca);

            if (!string.IsNullOrEmpty(request.Ordenacao))
                query = query.OrderBy(request.Ordenacao);


            // Counting here, after the filter and before Skip/Take, gives the full number of
            // matches. For example, 120 matches with Skip 40 and Take 20 give Total 120 and 20
            // Itens.
            ret.Total = await query.CountAsync();

            // Paging applies only when both Skip and Take are set. If either is missing, every
            // filtered row is loaded.
            if (request.Skip.HasValue && request.Take.HasValue)
                query = query.Skip(request.Skip.Value).Take(request.Take.Value);

            List<Municipio> result = await query.ToListAsync();

            ret.Itens = mapper.Map<List<MunicipioDto>>(result);

            return await Response<ListaPaginada<MunicipioDto>>.SuccessAsync(ret);
        }
    }

}
