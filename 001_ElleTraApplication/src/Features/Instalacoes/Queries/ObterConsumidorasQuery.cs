/*
 * Returns the consumer-generator links of one generating installation, mapped to
 * ConsumidoraGeradoraDto. Any exception becomes a failure response instead of being thrown.
 */
using AutoMapper;
using MediatR;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using ElleTra.Application.Interfaces.Context;
using ElleTra.Application.Interfaces.Services;
using ElleTra.Application.Models.DTOs;
using ElleTra.Shared.Wrapper;

namespace ElleTra.Application.Features.Instalacoes.Queries;

public class ObterConsumidorasQuery : IRequest<IResponse<IEnumerable<ConsumidoraGeradoraDto>>>
{
    /// <summary>
    /// Compared with GeradoraId; an id with no links yields an empty, successful list.
    /// </summary>
    public int UsinaId { get; set; }
}

internal class ObterConsumidorasHandler : RepoMapperCacheHandler,
    IRequestHandler<ObterConsumidorasQuery, IResponse<IEnumerable<ConsumidoraGeradoraDto>>>
{
    public ObterConsumidorasHandler(ICacheService cacheService, IMapper mapper, IElleTraContext repo, ILogger<ObterConsumidorasHandler> logger)
        : base(cacheService, mapper, repo, logger) { }

    public async Task<IResponse<IEnumerable<ConsumidoraGeradoraDto>>> Handle(ObterConsumidorasQuery request, CancellationToken cancellationToken)
    {
        try
		{
			// Geradora and Consumidora are both loaded, untracked, before mapping.
			var consumidorasDb = await repo.ConsumidorasGeradoras
			 .Include(x => x.Geradora)
			 .Include(x => x.Consumidora)
			 .AsNoTracking()
			 .Where(i => i.GeradoraId == request.UsinaId).ToListAsync(cancellationToken);
            return await Response<IEnumerable<ConsumidoraGeradoraDto>>
				.SuccessAsync(mapper.Map<IEnumerable<ConsumidoraGeradoraDto>>(consumidorasDb));
		}
		catch(Exception exception)
		{
            // The failure carries the exception message and stack trace as its two error strings.
            return await Response<IEnumerable<ConsumidoraGeradoraDto>>.FailAsync(new List<string> { exception.Message, exception.StackTrace });
        }
    }
}
