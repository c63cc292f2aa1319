/*
 * Returns a page of titles as TituloDto, with their wallet, client, contract and installation.
 * Busca and Ordenacao are text expressions applied through System.Linq.Dynamic.Core. The total is
 * counted before paging, so it covers every filtered row.
 */
using AutoMapper;
using MediatR;
using Microsoft.Extensions.Logging;
using ElleTra.Application.Interfaces.Context;
using ElleTra.Application.Interfaces.Services;
using ElleTra.Application.Models;
using ElleTra.Application.Models.DTOs;
using ElleTra.Shared.Wrapper;
using Microsoft.EntityFrameworkCore;
using System.Linq.Dynamic.Core;

namespace ElleTra.Application.Features.Titulos.Queries;
public class TitulosPaginadosQuery : BasePagedQuery, IRequest<IResponse<ListaPaginada<TituloDto>>>
{

}

internal class TitulosPaginadosHandler(
    ICacheService cacheService,
    IMapper mapper,
    IElleTraContext repo,
    ILogger<TitulosPaginadosHandler> logger)
    : RepoMapperCacheHandler(cacheService, mapper, repo, logger),
      IRequestHandler<TitulosPaginadosQuery, IResponse<ListaPaginada<TituloDto>>>
{
    public async Task<IResponse<ListaPaginada<TituloDto>>> Handle(TitulosPaginadosQuery request, CancellationToken cancellationToken)
    {
        try
        {
            var query = repo.Titulos
                .Include(x => x.CarteiraCobranca)
                .Include(x => x.Cliente)
                .Include(x => x.Contrato)
                .ThenInclude(x => x.Instalacao)
                .AsNoTracking();

            var ret = new ListaPaginada<TituloDto>();

            if (!string.IsNullOrEmpty(request.Busca))
            {
                // The filter string is parsed as a Dynamic LINQ predicate over Titulo, so property
                // names must match the entity, not the DTO.
                query = query.Where(request.Busca);
            }

            if (!string.IsNullOrEmpty(request.Ordenacao))
            {
                query = query.OrderBy(request.Ordenacao);
            }

            // Example: if 53 titles match, Skip 20 and Take 10 give a Total of 53 and ten Itens.
            ret.Total = await query.CountAsync();

            // Paging applies only when both Skip and Take are set; otherwise every matching title
            // is returned.
            if (request.Skip != null && request.Take != null)
            {
                query = query.Skip(request.Skip.Value).Take(request.Take.Value);
            }

            var superior = await query.ToListAsync();

            ret.Itens = mapper.Map<List<TituloDto>>(superior);

            return await Response<ListaPaginada<TituloDto>>.SuccessAsync(ret);
        }
        catch (Exception ex)
        {
            logger.LogError(ex, "Erro ao buscar titulos paginados");
            // On failure, the response carries both the exception message and its stack trace.
            return await Response<ListaPaginada<TituloDto>>.FailAsync(new List<string> { ex.Message, ex.StackTrace });
        }
    }
}
