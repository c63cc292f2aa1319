/*
 * Lists every bank not marked Excluido as BancoDto, without paging and without change tracking.
 * Any exception is returned as a failed response carrying its message.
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
    public class TodosBancosQuery : IRequest<IResponse<List<BancoDto>>>
    {
    }

    internal class TodosBancosHandler : RepoMapperCacheHandler, IRequestHandler<TodosBancosQuery, IResponse<List<BancoDto>>>
    {
        public TodosBancosHandler(ICacheService cacheService, IMapper mapper, IElleTraContext repo, ILogger<TodosBancosHandler> logger) : base(cacheService, mapper, repo, logger)
        {
            
        }

        public async Task<IResponse<List<BancoDto>>> Handle(TodosBancosQuery request, CancellationToken cancellationToken)
        {
            try
            {
                // Unlike the paged and by-Id queries, there is no Include of LogoBanco, so this
                // query does not load logo data.
                var bancos = await repo.Bancos.AsNoTracking().Where(x => !x.Excluido).ToListAsync();

                return await Response<List<BancoDto>>.SuccessAsync(mapper.Map<List<BancoDto>>(bancos));

            }
            catch (Exception ex)
            {
                return await Response<List<BancoDto>>.FailAsync(ex.Message);
            }
        }
    }
}
