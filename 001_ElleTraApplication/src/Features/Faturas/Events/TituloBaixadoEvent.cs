/*
 * Reacts to a TituloBaixadoEvent by finding the título with the same NossoNumero and marking it
 * Baixado with the current time; a missing título or an exception is logged instead of being
 * thrown back to the publisher.
 */
using AutoMapper;
using MediatR;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using ElleTra.Application.Interfaces.Context;
using ElleTra.Application.Interfaces.Services;
using ElleTra.Application.Models.DTOs;
using ElleTra.Domain.Entities;
using ElleTra.Domain.Enums;
using ElleTra.Shared.Wrapper;

namespace ElleTra.Application.Features.Faturas.Events;
/// <summary>
/// Notification payload; the handler reads only its NossoNumero and Id.
/// </summary>
public class TituloBaixadoEvent : INotification
{
    public TituloDto Titulo { get; set; }
}

internal class TituloBaixadoHandler 
    : RepoMapperCacheHandler, INotificationHandler<TituloBaixadoEvent>
{
    public TituloBaixadoHandler(ICacheService cacheService,
        IMapper mapper, IElleTraContext repo, ILogger<RepoMapperCacheHandler> logger)
        : base(cacheService, mapper, repo, logger)
    {
    }

    public async Task Handle(TituloBaixadoEvent notification, CancellationToken cancellationToken)
    {
        try
        {
            // If several rows share the number, FirstOrDefault takes one of them.
            var titulo = await repo.Titulos
                .FirstOrDefaultAsync(x => x.NossoNumero == notification.Titulo.NossoNumero);

            // An unknown number is logged as an error and the event ends without a write.
            if (titulo == null)
            {
                logger.LogError($"Titulo com NossoNumero {notification.Titulo.NossoNumero} não encontrado");
                return;
            }

            var agora = DateTime.Now;
            titulo.Estado = EstadoTitulo.Baixado;
            titulo.DataUltimaAlteracao = agora;

            // Saves with the synchronous SaveChanges.
            repo.SaveChanges();
        }
        catch (Exception e)
        {

            logger.LogError(e, "Erro ao baixar titulo: " + notification.Titulo.Id);
        }
    }
}
