/*
 * Answers a paged query over distributed-generation data. It reads the rows without change
 * tracking, applies an optional dynamic filter, counts the filtered rows, then takes one page and
 * maps it to DTOs. The result is wrapped in a success response, and any exception becomes a failed
 * response that carries only its message.
 */
using System.Linq.Dynamic.Core;
using AutoMapper;
using MediatR;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using ElleTra.Application.Interfaces.Context;
using ElleTra.Application.Interfaces.Services;
using ElleTra.Application.Models;
using ElleTra.Application.Models.DTOs;
using ElleTra.Shared.Wrapper;

namespace ElleTra.Application.Features.DadosGeracaoDistribuida.Queries;

public class DadosGeracaoPaginadosQuery : BasePagedQuery, IRequest<IResponse<ListaPaginada<DadoGeracaoDistribuidaDto>>>
{
}

internal class DadosGeracaoPaginadosHandler : RepoMapperCacheHandler, IRequestHandler<DadosGeracaoPaginadosQuery, IResponse<ListaPaginada<DadoGeracaoDistribuidaDto>>>
{
    public DadosGeracaoPaginadosHandler(ICacheService cacheService,
        IMapper mapper, IElleTraContext repo, ILogger<DadosGeracaoPaginadosHandler> logger)
        : base(cacheService, mapper, repo, logger)
    {
    }

    public async Task<IResponse<ListaPaginada<DadoGeracaoDistribuidaDto>>> Handle(DadosGeracaoPaginadosQuery request, CancellationToken cancellationToken)
    {

        try
        {
            var ret = new ListaPaginada<DadoGeracaoDistribuidaDto>();

            var query = repo.DadosGeracaoDistribuida
                .AsNoTracking();

            if (request.Busca != null)
            {
                // Busca is a System.Linq.Dynamic.Core expression string that is parsed at run
                // time, so a malformed one throws and ends in the catch block.
                query = query.Where(request.Busca);
            }

            // The count runs before Skip/Take, so Total is the size of the whole filtered set: 230
            // matches with Take 20 still gives Total 230.
            ret.Total = await query.CountAsync();

            //Paginação
            if (request.Skip.HasValue && request.Take.HasValue)
            {
                // Paging applies only when both Skip and Take are set; if either is missing, every
                // filtered row is returned.
                query = query.Skip(request.Skip.Value).Take(request.Take.Value);
            }

            var results = await query.ToListAsync();

            ret.Itens = mapper.Map<List<DadoGeracaoDistribuidaDto>>(results);

            return await Response<ListaPaginada<DadoGeracaoDistribuidaDto>>.SuccessAsync(ret);
        }
        catch (Exception ex)
        {
            return await Response<ListaPaginada<DadoGeracaoDistribuidaDto>>.FailAsync(ex.Message);
        }
    }
}
