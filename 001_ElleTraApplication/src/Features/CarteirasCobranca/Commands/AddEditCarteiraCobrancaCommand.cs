/*
 * Creates or updates a billing wallet from a DTO and returns the wallet's id. The DTO's Id picks
 * the path: below 1 maps a new entity and queues it for insert, and any other value loads the
 * stored wallet tracked and maps the DTO onto it. A single SaveChangesAsync persists either path.
 * The wallet's cache entry is then removed so ObterCarteiraCobrancaImpressao rereads it, and
 * exceptions become a failed response with the exception message.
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

namespace ElleTra.Application.Features.CarteirasCobranca.Commands;

/// <summary>
/// Edita ou Adicina uma carteira de cobrança
/// </summary>
public class AddEditCarteiraCobrancaCommand : IRequest<IResponse<int>>
{
    /// <summary>
    /// Wallet data to save; an Id of 0 or less means insert, and any other Id means update of the
    /// row with that Id.
    /// </summary>
    public CarteiraCobrancaDto Model { get; set; } = null!;
}

/// <summary>
/// Handler
/// </summary>
internal class AddEditCarteiraCobrancaHandler : RepoMapperCacheHandler, IRequestHandler<AddEditCarteiraCobrancaCommand, IResponse<int>>
{
    /// <summary>
    /// Construtor
    /// </summary>
    /// <param name="cacheService"></param>
    /// <param name="mapper"></param>
    /// <param name="repo"></param>
    /// <param name="logger"></param>
    public AddEditCarteiraCobrancaHandler(
        ICacheService cacheService,
        IMapper mapper,
        IElleTraContext repo,
        ILogger<AddEditCarteiraCobrancaHandler> logger)
        : base(cacheService, mapper, repo, logger) { }


    /// <summary>
    /// Método que salva
    /// </summary>
    /// <param name="request"></param>
    /// <param name="cancellationToken"></param>
    /// <returns></returns>
    public async Task<IResponse<int>> Handle(AddEditCarteiraCobrancaCommand request, CancellationToken cancellationToken)
    {
        try
        {
            CarteiraCobranca entity;

            if (request.Model.Id < 1)
            {
                entity = mapper.Map<CarteiraCobranca>(request.Model);
                await repo.CarteirasCobranca.AddAsync(entity);
            }
            else
            {
                // Tracked load, so SaveChangesAsync detects the property changes the mapper makes
                // below; an unknown Id returns a failure before anything is saved.
                entity = await repo.CarteirasCobranca
                    .Include(x => x.ArquivoCertificado)
                    .FirstOrDefaultAsync(x => x.Id == request.Model.Id, cancellationToken);

                if (entity == null)
                {
                    return await Response<int>.FailAsync("Carteira de cobrança não encontrada");
                }

                mapper.Map(request.Model, entity);
            }

            await repo.SaveChangesAsync(cancellationToken);

            // Key example: Model.Id 7 gives "get-carteira-cob_7", the key the print query caches
            // under.
            cacheService.Remove("get-carteira-cob_{id}".FormatSmart(new { id = request.Model.Id }));

            // Returns entity.Id rather than Model.Id, so an insert reports the key the entity
            // holds after saving.
            return await Response<int>.SuccessAsync(entity.Id);
        }
        catch (Exception e)
        {
            return await Response<int>.FailAsync(e.Message);
        }
    }
}
