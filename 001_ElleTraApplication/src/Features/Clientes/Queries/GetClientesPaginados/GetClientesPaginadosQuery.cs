/*
 * Defines the request and handler for a paged list of clients not marked Excluido, each with its
 * client group and its municipality plus Uf. The query object carries optional Skip/Take paging, a
 * dynamic filter string Busca and a dynamic ordering string Ordenacao. The handler applies these
 * in the order filter, sort, count, page, and maps the page to ClienteDto. Exceptions become a
 * failed Response with their message.
 */
using AutoMapper;
using FluentValidation;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using ElleTra.Application.Interfaces.Context;
using ElleTra.Application.Interfaces.Services;
using ElleTra.Application.Models.DTOs;
using ElleTra.Application.Models;
using ElleTra.Shared.Wrapper;
using System;
using System.Linq;
using System.Linq.Dynamic.Core;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore.Query;
using System.Collections.Generic;
using MediatR;

namespace ElleTra.Application.Features.Clientes.Queries.GetClientesPaginados
{
    public class GetClientesPaginadosQuery : IRequest<IResponse<ListaPaginada<ClienteDto>>>
    {
        public int? Skip { get; set; }
        public int? Take { get; set; }

        public string Busca { get; set; }

        public string Ordenacao { get; set; }

        /// <summary>
        /// Joins all four inputs into one string, with nulls showing as empty: Skip=0, Take=10, no
        /// Busca and Ordenacao "Id desc" give "S=0#T=10#B=#O=Id desc".
        /// </summary>
        public string ToCacheKey() => $"S={this.Skip}#T={this.Take}#B={this.Busca}#O={this.Ordenacao}";
    }

    internal class GetClientesPaginadosHandler : RepoMapperCacheHandler, IRequestHandler<GetClientesPaginadosQuery, IResponse<ListaPaginada<ClienteDto>>>
    {
        public GetClientesPaginadosHandler(ICacheService cacheService, IMapper mapper, IElleTraContext repo, ILogger<GetClientesPaginadosHandler> logger)
            : base(cacheService, mapper, repo, logger)
        {
        }

        public async Task<IResponse<ListaPaginada<ClienteDto>>> Handle(GetClientesPaginadosQuery request, CancellationToken cancellationToken)
        {
            try
            {
                var query = repo.Clientes
                    .Include(x => x.GrupoCliente)
                    .Include(x => x.Municipio)
                    .ThenInclude(x => x.Uf)
                    .AsNoTracking()
                    .Where(x => !x.Excluido);

                var ret = new ListaPaginada<ClienteDto>();

                if (!string.IsNullOrEmpty(request.Busca))
                {
                    // The dynamic predicate is chained after the fixed !Excluido filter, so both
                    // must hold and no search string can bring excluded clients back.
                    query = query.Where(request.Busca);
                }

                if (!string.IsNullOrEmpty(request.Ordenacao))
                {
                    // Ordering comes before the count and paging, so the page is cut from the
                    // sorted sequence.
                    query = query.OrderBy(request.Ordenacao);
                }

                ret.Total = await query.CountAsync();

                // Paging happens only when both Skip and Take are given. If either is null, the
                // whole filtered list is returned and Total equals the number of items.
                if ((request.Skip != null) && (request.Take != null))
                {
                    query = query.Skip(request.Skip.Value).Take(request.Take.Value);
                }

                ret.Itens = mapper.Map<List<ClienteDto>>(await query.ToListAsync());

                return await Response<ListaPaginada<ClienteDto>>.SuccessAsync(ret);
            }
            catch (Exception ex)
            {
                return await Response<ListaPaginada<ClienteDto>>.FailAsync(ex.Message);
            }
        }
    }
}
