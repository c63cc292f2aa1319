/*
 * Returns every local cash box not marked excluded, with no paging, filtering or ordering, mapped
 * to ContaDto in a successful response.
 */
using AutoMapper;
using MediatR;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using ElleTra.Application.Interfaces.Context;
using ElleTra.Application.Interfaces.Services;
using ElleTra.Application.Models.DTOs;
using ElleTra.Domain.Enums;
using ElleTra.Shared.Wrapper;

namespace ElleTra.Application.Features.Contas.Queries
{
    public class TodosCaixasQuery : IRequest<IResponse<List<ContaDto>>>
    {
        public TodosCaixasQuery()
        {
        }
    }

    internal class TodosCaixasHandler(ICacheService cacheService, IMapper mapper, IElleTraContext repo, ILogger<TodosCaixasHandler> logger) : RepoMapperCacheHandler(cacheService, mapper, repo, logger), IRequestHandler<TodosCaixasQuery, IResponse<List<ContaDto>>>
    {
        public async Task<IResponse<List<ContaDto>>> Handle(TodosCaixasQuery request, CancellationToken cancellationToken)
        {
            // The bank is not loaded here, and when no cash box matches, the response is still a
            // success carrying an empty list.
            var ret = await repo.Contas.AsNoTracking().Where(x => x.Tipo == TipoConta.CaixaLocal && !x.Excluido).ToListAsync();
            return await Response<List<ContaDto>>.SuccessAsync(mapper.Map<List<ContaDto>>(ret));
        }
    }
}
