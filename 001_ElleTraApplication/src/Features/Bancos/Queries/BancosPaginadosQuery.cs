/*
 * Returns one page of non-deleted banks plus the total number that match. Filter and sort arrive
 * as text and are parsed at runtime by System.Linq.Dynamic.Core. The count is taken before paging,
 * so Total covers every match and not just the page returned. Any exception, including a parse
 * error in the filter or sort text, becomes a failed response.
 */
using AutoMapper;
using FluentValidation;
using MediatR;
using Microsoft.EntityFrameworkCore;
using ElleTra.Application.Interfaces.Context;
using ElleTra.Application.Interfaces.Services;
using ElleTra.Application.Models;
using ElleTra.Application.Models.DTOs;
using ElleTra.Shared.Wrapper;
using System.Linq.Dynamic.Core;

namespace ElleTra.Application.Features.Bancos.Queries
{
    public class BancosPaginadosQuery : BasePagedQuery,IRequest<IResponse<ListaPaginada<BancoDto>>>
    {
    }

    internal class BancosPaginadosHandler : RepoMapperCacheHandler, IRequestHandler<BancosPaginadosQuery, IResponse<ListaPaginada<BancoDto>>>
    {
        public BancosPaginadosHandler(ICacheService cacheService, IMapper mapper, IElleTraContext repo, ILogger<BancosPaginadosHandler> logger) : base(cacheService, mapper, repo, logger)
        {
            
        }

        public async Task<IResponse<ListaPaginada<BancoDto>>> Handle(BancosPaginadosQuery request, CancellationToken cancellationToken)
        {
            try
            {
                var query = repo.Bancos.Include(x => x.LogoBanco).Where(x => !x.Excluido);

                var ret = new ListaPaginada<BancoDto>();

                if (!string.IsNullOrEmpty(request.Busca))
                {
                    // Busca is parsed as a dynamic LINQ predicate over Banco; if the text does not
                    // parse, an exception is thrown and the catch below returns it.
                    query = query.Where(request.Busca);
                }

                if (!string.IsNullOrEmpty(request.Ordenacao))
                {
                    // Ordenacao is dynamic LINQ ordering text such as "Id desc"; when it is empty
                    // the database's default order applies.
                    query = query.OrderBy(request.Ordenacao);

                }

                // Counted before Skip/Take: with 53 matches, Skip 50 and Take 10, Total is 53 and
                // Itens holds 3.
                ret.Total = await query.CountAsync();

                // Paging applies only when both values are given; if either is null, every
                // matching row is returned.
                if (request.Skip is not null && request.Take is not null)
                {
                    query = query.Skip(request.Skip.Value).Take(request.Take.Value);
                }

                ret.Itens = mapper.Map<List<BancoDto>>(await query.ToListAsync());

                return await Response<ListaPaginada<BancoDto>>.SuccessAsync(ret);


            }
            catch (Exception ex)
            {
                return await Response<ListaPaginada<BancoDto>>.FailAsync(ex.Message);
            }
        }
    }
}
