/*
 * Returns a filtered, sorted and optionally paged list of installation types that are not flagged
 * Excluido. The filter and sort come from request strings parsed by System.Linq.Dynamic.Core. The
 * total is counted before paging.
 */
using AutoMapper;
using FluentValidation;
using MediatR;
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

namespace ElleTra.Application.Features.TiposInstalacao.Queries
{
    public class TiposInstalacaoPaginadosQuery : IRequest<IResponse<ListaPaginada<TipoInstalacaoDto>>>
    {
        /// <summary>
        /// Paging is applied only when both Skip and Take are set; otherwise every matching row is
        /// returned.
        /// </summary>
        public int? Skip { get; set; }
        public int? Take { get; set; }
        /// <summary>
        /// This is a Dynamic LINQ predicate expression over TipoInstalacao, not plain search text.
        /// </summary>
        public string? Busca { get; set; }
        /// <summary>
        /// This is a Dynamic LINQ ordering clause, such as "Descricao desc".
        /// </summary>
        public string? Ordenacao { get; set; }
    }

    internal class TiposIntalacaoPaginadosHandler : RepoMapperCacheHandler, IRequestHandler<TiposInstalacaoPaginadosQuery, IResponse<ListaPaginada<TipoInstalacaoDto>>>
    {
        public TiposIntalacaoPaginadosHandler(
            ICacheService cacheService,
            IMapper mapper,
            IElleTraContext repo,
            ILogger<TiposIntalacaoPaginadosHandler> logger) : base(cacheService, mapper, repo, logger)
        {
        }

        public async Task<IResponse<ListaPaginada<TipoInstalacaoDto>>> Handle(TiposInstalacaoPaginadosQuery request, CancellationToken cancellationToken)
        {

            var query = repo.TipoInstalacoes.AsNoTracking().Where(x => !x.Excluido);
            var ret = new ListaPaginada<TipoInstalacaoDto>();

            if (!String.IsNullOrEmpty(request.Busca))
            {
                query = query.Where(request.Busca);
            }

            if (!String.IsNullOrEmpty(request.Ordenacao))
            {
                query = query.OrderBy(request.Ordenacao);
            }

            // The count runs after filtering but before Skip/Take, so it gives the full match
            // count. For example, with 45 matches and Skip 40, Take 20, Total is 45 and Itens
            // holds 5.
            ret.Total = await query.CountAsync();

            // Without Ordenacao, the order of rows across pages is whatever the database returns.
            if (request.Skip.HasValue && request.Take.HasValue)
            {
                query = query
                    .Skip(request.Skip.Value)
                    .Take(request.Take.Value);
            }

            var resultado = await query.ToListAsync();

            ret.Itens = mapper.Map<List<TipoInstalacaoDto>>(resultado);

            return await Response<ListaPaginada<TipoInstalacaoDto>>.SuccessAsync(ret);

        }
    }

}
