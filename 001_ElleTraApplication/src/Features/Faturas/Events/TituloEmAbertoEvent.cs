/*
 * Moves the título whose NossoNumero matches the event back to EmAberto and stamps
 * DataUltimaAlteracao; a missing título is logged, at a lighter level for sandbox títulos, and
 * exceptions are logged rather than rethrown.
 */
using AutoMapper;
using MediatR;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using ElleTra.Application.Interfaces.Context;
using ElleTra.Application.Interfaces.Services;
using ElleTra.Application.Models.DTOs;
using ElleTra.Domain.Enums;
using ElleTra.Shared.Wrapper;

namespace ElleTra.Application.Features.Faturas.Events;
/// <summary>
/// Payload read for its NossoNumero, Sandbox and Id.
/// </summary>
public class TituloEmAbertoEvent : INotification
{
    public TituloDto Titulo { get; set; }
}

internal class TituloEmAbertoEventHandler
    : RepoMapperCacheHandler, INotificationHandler<TituloEmAbertoEvent>
{
    public TituloEmAbertoEventHandler(ICacheService cacheService,
        IMapper mapper, IElleTraContext repo, ILogger<RepoMapperCacheHandler> logger)
        : base(cacheService, mapper, repo, logger)
    {
    }

    public async Task Handle(TituloEmAbertoEvent notification, CancellationToken cancellationToken)
    {
        try
        {
            var fatura = await repo.Titulos
                .FirstOrDefaultAsync(x => x.NossoNumero == notification.Titulo.NossoNumero);

            if (fatura == null)
            {
                // A sandbox título that is not found is logged at Information rather than Error,
                // and the event ends.
                if (notification.Titulo.Sandbox)
                {
                    logger.LogInformation($"Titulo SANDBOX com NossoNumero {notification.Titulo.NossoNumero} não encontrado");
                    return;
                }
                logger.LogError($"Titulo com NossoNumero {notification.Titulo.NossoNumero} não encontrado");
                return;
            }
            // Only the state and the change date are touched; every other field keeps its value.
            fatura.Estado = EstadoTitulo.EmAberto;
            fatura.DataUltimaAlteracao = DateTime.Now;
            await repo.SaveChangesAsync();
        }
        catch (Exception e)
        {

            // Logs the DTO's Id with the exception and swallows it.
            logger.LogError(e, "Erro ao baixar titulo: " + notification.Titulo.Id);
        }
    }
}
