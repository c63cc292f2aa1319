/*
 * Lists installations that are not marked Excluido and that have at least one Geradoras link whose
 * ConsumidoraId points back at the installation itself. Unless asked otherwise, it leaves out
 * installations already linked to the given plant (UsinaId), then maps the rest to InstalacaoDto.
 * An error is logged and returned as a failed response instead of being thrown.
 */
using AutoMapper;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using ElleTra.Application.Interfaces.Context;
using ElleTra.Application.Interfaces.Services;
using ElleTra.Application.Models;
using ElleTra.Application.Models.DTOs;
using ElleTra.Domain.Entities;
using ElleTra.Shared.Wrapper;

namespace ElleTra.Application.Features.Instalacoes.Queries;

public class ConsumidorasDiponiveisPorUsinaQuery : IRequest<IResponse<List<InstalacaoDto>>>
{
    /// <summary>
    /// UsinaId is read only when CarregarConectadas is false.
    /// </summary>
    public int UsinaId { get; set; }
    public bool CarregarConectadas { get; set; } = false;
}
internal class ConsumidorasDiponiveisPorUsinaQueryHandler(ICacheService cacheService, IMapper mapper, IElleTraContext repo, ILogger<RepoMapperCacheHandler> logger) : RepoMapperCacheHandler(cacheService, mapper, repo, logger), IRequestHandler<ConsumidorasDiponiveisPorUsinaQuery, IResponse<List<InstalacaoDto>>>
{
    public async Task<IResponse<List<InstalacaoDto>>> Handle(ConsumidorasDiponiveisPorUsinaQuery request, CancellationToken cancellationToken)
    {
        try
        {
            IQueryable<Instalacao> query = repo.Instalacoes.AsNoTracking()
                                               .Where(x => !x.Excluido && x.Geradoras.Any(g => g.ConsumidoraId == x.Id));

            // With the default false, this drops every installation that has a Geradoras link
            // whose GeradoraId equals UsinaId. Setting it to true keeps them.
            if (!request.CarregarConectadas)
                 query = query .Where(x => !x.Geradoras.Any(g => g.GeradoraId == request.UsinaId));


            List<Instalacao> instalacoes = await query
                                               .ToListAsync(cancellationToken);

            return Response<List<InstalacaoDto>>.Success(mapper.Map<List<InstalacaoDto>>(instalacoes));
        }
        catch (Exception ex)
        {
            logger.LogError(ex, ex.Message);
            // The caller receives the raw exception message, and the log keeps the full exception.
            return Response<List<InstalacaoDto>>.Fail(ex.Message);
        }
    }
}
