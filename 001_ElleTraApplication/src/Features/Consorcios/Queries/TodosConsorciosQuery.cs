/*
 * Returns every consórcio not marked deleted, with no paging, filtering or sorting, mapped to
 * DTOs. The query runs without change tracking because the entities are only read and mapped. Any
 * exception becomes a failed response carrying the exception message, so callers receive either
 * the full list or a failure and never a partial result.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using ElleTra.Application.Interfaces.Context;
using ElleTra.Application.Interfaces.Services;
using ElleTra.Application.Models.DTOs;
using ElleTra.Shared.Wrapper;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using AutoMapper;
using MediatR;

namespace ElleTra.Application.Features.Consorcios.Queries;

public class TodosConsorciosQuery : IRequest<IResponse<List<ConsorcioDto>>>
{
}

internal class TodosConsorciosHandler(ICacheService cacheService, IMapper mapper, IElleTraContext repo, ILogger<TodosConsorciosHandler> logger) : RepoMapperCacheHandler(cacheService, mapper, repo, logger), IRequestHandler<TodosConsorciosQuery, IResponse<List<ConsorcioDto>>>
{
    public async Task<IResponse<List<ConsorcioDto>>> Handle(TodosConsorciosQuery request, CancellationToken cancellationToken)
    {
        try
        {
            var cons = await repo.Consorcios
                .AsNoTracking()
                .Where(x => !x.Excluido)
                .ToListAsync();

            return await Response<List<ConsorcioDto>>.SuccessAsync(mapper.Map<List<ConsorcioDto>>(cons));
        }
        catch(Exception ex) 
        {
            return await Response<List<ConsorcioDto>>.FailAsync(ex.Message);
        }

    }
}
