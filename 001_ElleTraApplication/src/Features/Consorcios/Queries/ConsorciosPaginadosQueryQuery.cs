/*
 * Answers a paged, filterable and sortable request for consórcios that are not marked deleted.
 * Busca and Ordenacao are strings applied through System.Linq.Dynamic.Core, and each is skipped
 * when empty. The total is counted before paging, so the client gets the full number of matches
 * alongside one page of items mapped to DTOs. Any exception, including a Dynamic LINQ parse error
 * in either string, becomes a failed response.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using ElleTra.Application.Interfaces.Context;
using ElleTra.Application.Interfaces.Services;
using ElleTra.Application.Models;
using ElleTra.Application.Models.DTOs;
using ElleTra.Shared.Wrapper;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Dynamic.Core;
using System.Threading.Tasks;
using AutoMapper;
using MediatR;

namespace ElleTra.Application.Features.Consorcios.Queries;

public class ConsorciosPaginadosQuery : BasePagedQuery, IRequest<IResponse<ListaPaginada<ConsorcioDto>>>
{
}

internal class ConsorciosPaginadosHandler(ICacheService cacheService, IMapper mapper, IElleTraContext repo, ILogger<ConsorciosPaginadosHandler> logger) : RepoMapperCacheHandler(cacheService, mapper, repo, logger), IRequestHandler<ConsorciosPaginadosQuery, IResponse<ListaPaginada<ConsorcioDto>>>
{
    public async Task<IResponse<ListaPaginada<ConsorcioDto>>> Handle(ConsorciosPaginadosQuery request, CancellationToken cancellationToken)
    {
        try
        {
            var query = repo.Consorcios
                .AsNoTracking().Where(x => !x.Excluido);

            var ret = new ListaPaginada<ConsorcioDto>();

            if (!string.IsNullOrEmpty(request.Busca))
            {
                // Busca is parsed as a Dynamic LINQ predicate expression and ANDed with the
                // deletion filter.
                query = query.Where(request.Busca);
            }

            if (!string.IsNullOrEmpty(request.Ordenacao))
            {
                query = query.OrderBy(request.Ordenacao);
            }

            // Counting here, after filtering but before Skip/Take, gives the size of the whole
            // result set, not of the page.
            ret.Total = await query.CountAsync();

            // Paging applies only when both values are set. For example, Skip 20 and Take 10
            // return matches 21 to 30. If either value is null, every match is returned.
            if ((request.Skip != null) && (request.Take != null))
            {
                query = query.Skip((int)request.Skip).Take((int)request.Take);
            }

            var cons = await query.ToListAsync();

            ret.Itens = mapper.Map<List<ConsorcioDto>>(cons);

            return await Response<ListaPaginada<ConsorcioDto>>.SuccessAsync(ret);
        }
        catch (Exception ex)
        {
            return await Response<ListaPaginada<ConsorcioDto>>.FailAsync(ex.Message);
        }

    }
}
