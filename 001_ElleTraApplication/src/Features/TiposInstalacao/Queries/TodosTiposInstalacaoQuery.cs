/*
 * Returns every installation type not flagged Excluido as a list of DTOs, with no paging or
 * filtering. Any exception during the query or the mapping becomes a failed response that carries
 * its message.
 */
using AutoMapper;
using MediatR;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using ElleTra.Application.Interfaces.Context;
using ElleTra.Application.Interfaces.Services;
using ElleTra.Application.Models.DTOs;
using ElleTra.Domain.Entities;
using ElleTra.Shared.Wrapper;

namespace ElleTra.Application.Features.TiposInstalacao.Queries
{
    public class TodosTiposInstalacaoQuery : IRequest<IResponse<List<TipoInstalacaoDto>>>
    {
    }

    internal class TodosTiposInstalacaoHandler : RepoMapperCacheHandler, IRequestHandler<TodosTiposInstalacaoQuery, IResponse<List<TipoInstalacaoDto>>>
    {
        public TodosTiposInstalacaoHandler(
            ICacheService cacheService,
            IMapper mapper,
            IElleTraContext repo,
            ILogger<TodosTiposInstalacaoHandler> logger) : base(cacheService, mapper, repo, logger)
        {
        }

        public async Task<IResponse<List<TipoInstalacaoDto>>> Handle(TodosTiposInstalacaoQuery request, CancellationToken cancellationToken)
        {
            try
            {

                // The rows are read without tracking because they are only mapped and returned,
                // and soft-deleted rows are left out.
                var resultado = await repo
                    .TipoInstalacoes
                    .AsNoTracking()
                    .Where(x => !x.Excluido)
                    .ToListAsync();

                return await Response<List<TipoInstalacaoDto>>.SuccessAsync(mapper.Map<List<TipoInstalacaoDto>>(resultado));

            }
            catch (Exception e)
            {

                return await Response<List<TipoInstalacaoDto>>.FailAsync(e.Message);
            }

        }
    }
}
