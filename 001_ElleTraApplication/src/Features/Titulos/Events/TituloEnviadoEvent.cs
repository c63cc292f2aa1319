/*
 * Writes a sent title's DTO back onto the stored Titulo when TituloEnviadoEvent is published. The
 * handler loads the tracked entity by the DTO's Id and lets AutoMapper copy the DTO values onto
 * that existing instance, so the context sees which columns changed, then saves. Any exception is
 * only logged, so the publisher never sees a failure.
 */
using AutoMapper;
using MediatR;
using ElleTra.Application.Interfaces.Context;
using ElleTra.Application.Interfaces.Services;
using Microsoft.Extensions.Logging;
using ElleTra.Application.Models.DTOs;
using Microsoft.EntityFrameworkCore;

namespace ElleTra.Application.Features.Titulos.Events
{
    public class TituloEnviadoEvent : INotification
    {
        public TituloDto Titulo { get; set; }
    }

    internal class TituloEnviadoHandler(ICacheService cacheService,
                                IMapper mapper,
                                IElleTraContext repo,
                                ILogger<TituloEnviadoHandler> logger) : RepoMapperCacheHandler(cacheService, mapper, repo, logger),
                                INotificationHandler<TituloEnviadoEvent>
    {
        public async Task Handle(TituloEnviadoEvent notification, CancellationToken cancellationToken)
        {
            try
            {
                var entity = await repo.Titulos.FirstOrDefaultAsync(x => x.Id == notification.Titulo.Id);
                mapper.Map(notification.Titulo, entity);

                await repo.SaveChangesAsync();
            }
            catch (Exception ex)
            {
                logger.LogError(ex, ex.Message);
            }
        }
    }
}
