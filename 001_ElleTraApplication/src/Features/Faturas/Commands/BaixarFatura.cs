/*
 * Writes off an open title at the bank. It first checks that the title exists, is EmAberto, has a
 * collection wallet and has a NossoNumero. It then asks the bank API service for the wallet's
 * collection type to write off the slip, and flags the title as manually written off only if the
 * bank succeeds. Failures come back as failed responses, and exceptions are logged before being
 * returned as one.
 */
using AutoMapper;
using MediatR;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using ElleTra.Application.Interfaces.Context;
using ElleTra.Application.Interfaces.Factories;
using ElleTra.Application.Interfaces.Services;
using ElleTra.Domain.Enums;
using ElleTra.Shared.Wrapper;

namespace ElleTra.Application.Features.Faturas.Commands;

public class BaixarFaturaCommand : IRequest<IResponse>
{
    public int Id { get; set; }
}

internal class BaixarFaturaHandler : RepoMapperCacheHandler, IRequestHandler<BaixarFaturaCommand, IResponse>
{
    private readonly IBancoApiFactory bancoApiFactory;

    public BaixarFaturaHandler(ICacheService cacheService, IMapper mapper, IElleTraContext repo, ILogger<RepoMapperCacheHandler> logger, IBancoApiFactory bancoApiFactory) : base(cacheService, mapper, repo, logger)
    {
        this.bancoApiFactory = bancoApiFactory;
    }

    public async Task<IResponse> Handle(BaixarFaturaCommand request, CancellationToken cancellationToken)
    {
        try
        {
            var fatura = await repo.Titulos
                .Include(x => x.CarteiraCobranca)
                .FirstOrDefaultAsync(x => x.Id == request.Id);

            if (fatura == null)
                return await Response.FailAsync($"Fatura não encontrada");

            // Any state other than EmAberto is refused before the bank is contacted.
            if (fatura.Estado != EstadoTitulo.EmAberto)
                return await Response.FailAsync("Só é possível dar baixa em uma fatura que esteja com estado 'Em Aberto'");

            if (fatura.CarteiraCobranca == null)
            {
                return await Response.FailAsync("Tipo de cobrança não encontrado");
            }

            if (!fatura.NossoNumero.HasValue)
            {
                return await Response.FailAsync("Nosso número não encontrado");
            }

            // The bank identifies the slip by NossoNumero together with the wallet id; if the bank
            // refuses, its messages are returned unchanged.
            var response = await bancoApiFactory.GetBancoApiService(fatura.CarteiraCobranca.TipoCobranca)
                .BaixarBoleto(fatura.NossoNumero, fatura.CarteiraCobrancaId);

            if (!response.Succeeded)
            {
                return await Response.FailAsync(response.Messages);
            }

            // Only BaixaManual is set here; Estado is left as it was.
            fatura.BaixaManual = true;
            await repo.SaveChangesAsync();

            return await Response.SuccessAsync();
        }
        catch (Exception ex)
        {
            logger.LogError(ex, ex.Message);
            return await Response.FailAsync(ex.Message);
        }
    }
}
