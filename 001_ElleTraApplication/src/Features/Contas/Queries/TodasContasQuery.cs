/*
 * Returns every bank-type account not marked excluded, without paging, as a list of ContaDto
 * wrapped in a successful response.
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
    public class TodasContasQuery : IRequest<IResponse<List<ContaDto>>>
    {
        public TodasContasQuery()
        {
        }
    }

    internal class TodasContasHandler(ICacheService cacheService, IMapper mapper, IElleTraContext repo, ILogger<TodasContasHandler> logger) : RepoMapperCacheHandler(cacheService, mapper, repo, logger), IRequestHandler<TodasContasQuery, IResponse<List<ContaDto>>>
    {
        public async Task<IResponse<List<ContaDto>>> Handle(TodasContasQuery request, CancellationToken cancellationToken)
        {
            // Unlike the paged query, this one does not include the related bank, and an empty
            // result still yields success with an empty list.
            var ret = await repo.Contas.AsNoTracking().Where(x => x.Tipo == TipoConta.Banco && !x.Excluido).ToListAsync();
            return await Response<List<ContaDto>>.SuccessAsync(mapper.Map<List<ContaDto>>(ret));
        }
    }
}
