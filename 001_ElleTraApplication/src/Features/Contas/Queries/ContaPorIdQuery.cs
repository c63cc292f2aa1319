/*
 * Looks up one account by Id, with its bank, and returns it as a ContaDto, or a failed response
 * naming the Id when none matches.
 */
using AutoMapper;
using MediatR;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using ElleTra.Application.Interfaces.Context;
using ElleTra.Application.Interfaces.Services;
using ElleTra.Application.Models.DTOs;
using ElleTra.Shared.Wrapper;

namespace ElleTra.Application.Features.Contas.Queries
{
    public class ContaPorIdQuery : IRequest<IResponse<ContaDto>>
    {
        public int Id { get; set; }
        public ContaPorIdQuery(int id)
        {
            Id = id;
        }
    }

    internal class ContaPorIdHandler(ICacheService cacheService, IMapper mapper, IElleTraContext repo, ILogger<ContaPorIdHandler> logger) : RepoMapperCacheHandler(cacheService, mapper, repo, logger), IRequestHandler<ContaPorIdQuery, IResponse<ContaDto>>
    {
        public async Task<IResponse<ContaDto>> Handle(ContaPorIdQuery request, CancellationToken cancellationToken)
        {
            // Only the Id is matched, so accounts of any type and those marked excluded are
            // returned too. No tracking is needed since nothing is saved.
            var item = await repo.Contas.AsNoTracking().Include(x => x.Banco).FirstOrDefaultAsync(x => x.Id == request.Id);

            if (item is null)
            {
                return await Response<ContaDto>.FailAsync($"Nenhuma Conta encontrada com ID: {request.Id}");
            }

            var ret = mapper.Map<ContaDto>(item);
            return await Response<ContaDto>.SuccessAsync(ret);
        }
    }
}
