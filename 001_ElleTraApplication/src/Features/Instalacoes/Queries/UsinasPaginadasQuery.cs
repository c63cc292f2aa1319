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

namespace ElleTra.Application.Features.Instalacoes.Queries
{
    /// <summary>
    /// Paging values and the optional filter come from BasePagedQuery; no filter means every
    /// installation is listed.
    /// </summary>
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
            IQueryable<Instalacao> query;
            if (request.WhereExpression != null)
                query =  repo.Instalacoes.Where(request.WhereExpression);
            else
                query = repo.Instalacoes;

            // The query is handed over unexecuted, so the filter and paging run in the database
            // together and only the requested page is mapped to DTOs.
            var result = await new ListaPaginada<InstalacaoDto>().MapFromAsync(query, mapper, request.PageNumber, request.PageSize);

            return await Response<ListaPaginada<InstalacaoDto>>.SuccessAsync(result);
        }
    }
}
