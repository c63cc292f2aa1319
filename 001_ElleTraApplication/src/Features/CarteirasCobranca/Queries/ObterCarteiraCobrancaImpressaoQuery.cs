/*
 * Loads one billing wallet entity for printing, with the bank logo, certificate file and
 * LogoEnderecoBoleto, through the cache service under "get-carteira-cob_{id}". The wallet commands
 * remove that same key after changing a wallet or its files, so the next call reloads from the
 * database. A wallet that cannot be found yields a failure naming the id.
 */
using AutoMapper;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using ElleTra.Application.Interfaces.Context;
using ElleTra.Application.Interfaces.Services;
using ElleTra.Application.Models.DTOs;
using ElleTra.Domain.Entities;
using ElleTra.Shared.Wrapper;
using SmartFormat;
using SmartFormat.Extensions;

namespace ElleTra.Application.Features.CarteirasCobranca.Queries;

/// <summary>
/// Query de carteira para impressão
/// </summary>
public class ObterCarteiraCobrancaImpressaoQuery : IRequest<IResponse<CarteiraCobranca>>
{
    public int CarteiraId { get; set; }

    public ObterCarteiraCobrancaImpressaoQuery(int id)
    {
        CarteiraId = id;
    }
}

/// <summary>
/// Implementação que obtém uma carteira de cobrança para impressão
/// </summary>
internal class ObterCarteiraCobrancaImpressaoHandler : RepoMapperCacheHandler, IRequestHandler<ObterCarteiraCobrancaImpressaoQuery, IResponse<CarteiraCobranca>>
{
    /// <summary>
    /// Construtor
    /// </summary>
    /// <param name="cacheService"></param>
    /// <param name="mapper"></param>
    /// <param name="repo"></param>
    /// <param name="logger"></param>
    public ObterCarteiraCobrancaImpressaoHandler(
        ICacheService cacheService,
        IMapper mapper,
        IElleTraContext repo,
        ILogger<ObterCarteiraCobrancaImpressaoHandler> logger)
        : base(cacheService, mapper, repo, logger) { }


    /// <summary>
    /// Implementação do metodo REST
    /// </summary>
    /// <param name="request"></param>
    /// <param name="cancellationToken"></param>
    /// <returns></returns>
    public async Task<IResponse<CarteiraCobranca>> Handle(
        ObterCarteiraCobrancaImpressaoQuery request,
        CancellationToken cancellationToken)
    {
        try
        {
            // Loader handed to the cache service. It reads without tracking and returns null when
            // no wallet has the id; the ! only silences the nullability warning.
            async Task<CarteiraCobranca> f()
            {
                var result = await repo.CarteirasCobranca
                .AsNoTracking()
                .Include(x => x.Banco!.LogoBanco)
                .Include(x => x.ArquivoCertificado)
                .Include(x => x.LogoEnderecoBoleto)
                .FirstOrDefaultAsync(x => x.Id == request.CarteiraId);

                return result!;
            }

            // Key example: CarteiraId 7 gives "get-carteira-cob_7"; the entry is given an expiry
            // 15 days from now.
            var ret = await cacheService.GetOrSetDataAsync(
                "get-carteira-cob_{id}".FormatSmart(new { id = request.CarteiraId }),
                f,
                DateTimeOffset.Now.AddDays(15)
            );

            // Covers the loader finding no wallet with the id.
            if (ret is null)
            {
                return await Response<CarteiraCobranca>.FailAsync("Carteira de cobrança não encontrada. ID: " + request.CarteiraId);
            }

            return await Response<CarteiraCobranca>.SuccessAsync(ret!);
        }

        catch (Exception e)
        {
            // Database or cache errors become a failed response with the exception message.
            return await Response<CarteiraCobranca>.FailAsync(e.Message);
        }
    }
}
