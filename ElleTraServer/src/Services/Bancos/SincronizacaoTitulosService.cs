/*
 * Sends SincronizarTitulosCommand through MediatR for each wallet not flagged Excluido, once per
 * interval, for the life of the host. Each round opens its own DI scope, so the context and
 * handlers are created fresh and disposed after every round. This is needed because the hosted
 * service itself lives as a singleton. Rounds run one after another and never overlap.
 */
using ElleTra.Application.Features.CarteirasCobranca.Commands;
using ElleTra.Application.Interfaces.Context;
using MediatR;
using Microsoft.EntityFrameworkCore;

namespace ElleTra.Server.Services.Bancos;

/// <summary>
/// Every Sincronizacao:IntervaloMinutos minutes (0 turns it off) sends SincronizarTitulosCommand
/// for each wallet that is not deleted.
/// </summary>
public class SincronizacaoTitulosService(IServiceScopeFactory scopeFactory, IConfiguration configuration, ILogger<SincronizacaoTitulosService> logger) : BackgroundService
{
    protected override async Task ExecuteAsync(CancellationToken stoppingToken)
    {
        // Minutes may be fractional (0.5 is 30 seconds); a missing setting means 5.
        var intervalo = TimeSpan.FromMinutes(configuration.GetValue("Sincronizacao:IntervaloMinutos", 5.0));
        if (intervalo <= TimeSpan.Zero)
            return;

        // The first tick comes one interval after start, so nothing runs at startup.
        using var timer = new PeriodicTimer(intervalo);
        while (await timer.WaitForNextTickAsync(stoppingToken))
        {
            try
            {
                using var scope = scopeFactory.CreateScope();
                var repo = scope.ServiceProvider.GetRequiredService<IElleTraContext>();
                var sender = scope.ServiceProvider.GetRequiredService<ISender>();

                var carteiras = await repo.CarteirasCobranca.Where(x => !x.Excluido).Select(x => x.Id).ToListAsync(stoppingToken);
                foreach (var carteiraId in carteiras)
                {
                    var resposta = await sender.Send(new SincronizarTitulosCommand { CarteiraId = carteiraId }, stoppingToken);
                    // A failed response is only logged, and the remaining wallets still run.
                    if (!resposta.Succeeded)
                        logger.LogWarning("Sincronização da carteira {CarteiraId}: {Mensagens}", carteiraId, string.Join("; ", resposta.Messages));
                }
            }
            catch (Exception e) when (!stoppingToken.IsCancellationRequested)
            {
                // An exception ends the current round and skips the wallets after it; the loop
                // then waits for the next tick. During shutdown the filter lets it through, ending
                // ExecuteAsync.
                logger.LogError(e, "Falha na sincronização dos títulos");
            }
        }
    }
}
