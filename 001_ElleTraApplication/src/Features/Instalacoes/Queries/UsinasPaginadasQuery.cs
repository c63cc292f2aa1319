/*
 * Returns a page of non-deleted instalações as DTOs, together with the total count. Filtering and
 * sorting come from caller-supplied strings that System.Linq.Dynamic.Core parses into expressions.
 * The count is taken before paging, and the page is then mapped with AutoMapper.
 */
using MediatR;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using ElleTra.Application.Interfaces.Context;
using ElleTra.Application.Interfaces.Services;
using ElleTra.Shared.Wrapper;
using AutoMapper;
using ElleTra.Application.Extentions;
using ElleTra.Application.Models;
using ElleTra.Application.Models.DTOs;
using ElleTra.Domain.Entities;
using System.Linq.Dynamic.Core;

namespace ElleTra.Application.Features.Instalacoes.Queries
{
    public class UsinasPaginadasQuery : BasePagedQuery, IRequest<IResponse<ListaPaginada<InstalacaoDto>>>
    {
        public UsinasPaginadasQuery()
        {
        }
    }

    internal class UsinasPaginadasHandler : RepoMapperCacheHandler, IRequestHandler<UsinasPaginadasQuery, IResponse<ListaPaginada<InstalacaoDto>>>
    {
        public UsinasPaginadasHandler(ICacheService cacheService, IMapper mapper, IElleTraContext repo, ILogger<UsinasPaginadasHandler> logger) : base(cacheService, mapper, repo, logger) { }
        public async Task<IResponse<ListaPaginada<InstalacaoDto>>> Handle(UsinasPaginadasQuery request, CancellationToken cancellationToken)
        {
            // The includes load the type, the client, and each consumer link with its Consumidora,
            // so the mapper has this data. AsNoTracking suits a read-only listing.
            IQueryable<Instalacao> query = repo.Instalacoes.Include(x => x.TipoInstalacao).Include(x => x.Cliente).Include(x => x.Consumidoras).ThenInclude(x => x.Consumidora).AsNoTracking().Where(x => !x.Excluido);
            // Busca is a Dynamic LINQ predicate string, not free text. An empty value skips
            // filtering.
            if (!string.IsNullOrEmpty(request.Busca))
                query = query.Where(request.Busca);
            if (!string.IsNullOrEmpty(request.Ordenacao))
                query = query.OrderBy(request.Ordenacao);

            // Counting before Skip/Take makes Total the full filtered count. For example, with 45
            // matches, Skip 40 and Take 20, Total is 45 and 5 items come back.
            var result = new ListaPaginada<InstalacaoDto> { Total = await query.CountAsync(cancellationToken) };
            // Paging needs both values. If either is null, every filtered row is returned.
            if (request.Skip is not null && request.Take is not null)
                query = query.Skip((int)request.Skip).Take((int)request.Take);
            result.Itens = mapper.Map<List<InstalacaoDto>>(await query.ToListAsync(cancellationToken));

            return await Response<ListaPaginada<InstalacaoDto>>.SuccessAsync(result);
        }
    }
}
