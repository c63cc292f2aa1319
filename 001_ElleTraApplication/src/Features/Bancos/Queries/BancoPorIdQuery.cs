/*
 * Reads one bank by Id, including its logo, and returns it mapped to BancoDto. The query is
 * read-only with AsNoTracking. When no row matches, the failure message quotes the requested Id.
 */
using AutoMapper;
using AutoMapper.QueryableExtensions;
using FluentValidation;
using MediatR;
using Microsoft.EntityFrameworkCore;
using ElleTra.Application.Interfaces.Context;
using ElleTra.Application.Interfaces.Services;
using ElleTra.Application.Models.DTOs;
using ElleTra.Shared.Wrapper;

namespace ElleTra.Application.Features.Bancos.Queries
{
    public class BancoPorIdQuery : IRequest<IResponse<BancoDto>>
    {
        public int Id { get; set; }

        public BancoPorIdQuery(int id)
        {
            Id = id;
        }

        /// <summary>
        /// The handler is nested inside the query type, so it is resolved together with the request
        /// it serves.
        /// </summary>
        internal class BancoPorIdHandler : RepoMapperCacheHandler, IRequestHandler<BancoPorIdQuery, IResponse<BancoDto>>
        {
            public BancoPorIdHandler(ICacheService cacheService, IMapper mapper, IElleTraContext repo, ILogger<BancoPorIdHandler> logger) : base(cacheService, mapper, repo, logger)
            {
                
            }

            public async Task<IResponse<BancoDto>> Handle(BancoPorIdQuery request, CancellationToken cancellationToken)
            {
                
                // There is no Excluido filter here, unlike the list queries, so a bank marked as
                // deleted is still returned when asked for by Id.
                var entity = await repo.Bancos
                    .AsNoTracking()
                    .Include(x => x.LogoBanco)
                    .FirstOrDefaultAsync(x => x.Id == request.Id);

                if (entity == null)
                {
                    return await Response<BancoDto>.FailAsync($"Nenhum Banco encontrado com ID: {request.Id}");
                }


                return await Response<BancoDto>.SuccessAsync(mapper.Map<BancoDto>(entity));
            }
        }
    }
}
