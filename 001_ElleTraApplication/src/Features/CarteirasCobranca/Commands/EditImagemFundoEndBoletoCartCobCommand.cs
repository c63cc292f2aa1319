/*
 * Sets the background image used behind the boleto address area of a billing wallet. The wallet is
 * loaded tracked with ImagemFundoEnderecoBoleto. The first call creates that image record, and
 * later calls overwrite its bytes, name and modification time. After saving, two cache entries are
 * removed: the image's stored bytes, keyed by its id, and the wallet entry read by the print
 * query. The response carries the number of entries written.
 */
using AutoMapper;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using ElleTra.Application.Interfaces.Context;
using ElleTra.Application.Interfaces.Services;
using ElleTra.Domain.Entities;
using ElleTra.Shared.Wrapper;
using SmartFormat;
using SmartFormat.Extensions;

namespace ElleTra.Application.Features.CarteirasCobranca.Commands;

/// <summary>
/// Altera a imagem de fundo do endereço do boleto
/// </summary>
public class EditImagemFundoEndBoletoCartCobCommand : IRequest<IResponse<int>>
{
    /// <summary>
    /// Id of the billing wallet to change; Bytes and Nome are copied as given.
    /// </summary>
    public int CatCobId { get; set; }
    public byte[]? Bytes { get; set; }
    public string? Nome { get; set; }
}

/// <summary>
/// Handler
/// </summary>
internal class EditImagemFundoEndBoletoCartCobHandler : RepoMapperCacheHandler, IRequestHandler<EditImagemFundoEndBoletoCartCobCommand, IResponse<int>>
{
    /// <summary>
    /// Construtor
    /// </summary>
    /// <param name="cacheService"></param>
    /// <param name="mapper"></param>
    /// <param name="repo"></param>
    /// <param name="logger"></param>
    public EditImagemFundoEndBoletoCartCobHandler(
        ICacheService cacheService,
        IMapper mapper,
        IElleTraContext repo,
        ILogger<EditImagemFundoEndBoletoCartCobHandler> logger)
        : base(cacheService, mapper, repo, logger) { }


    /// <summary>
    /// Implementação do metodo REST
    /// </summary>
    /// <param name="request"></param>
    /// <param name="cancellationToken"></param>
    /// <returns></returns>
    public async Task<IResponse<int>> Handle(EditImagemFundoEndBoletoCartCobCommand request, CancellationToken cancellationToken)
    {

        var carteira = await repo.CarteirasCobranca
            .Include(x => x.ImagemFundoEnderecoBoleto)
            .FirstOrDefaultAsync(x => x.Id.Equals(request.CatCobId));

        if (carteira == null)
        {
            return await Response<int>.FailAsync("Carterira de cobrança não encontrado.");
        }

        var hoje = DateTime.Now;

        if (carteira.ImagemFundoEnderecoBoleto == null)
        {
            // First upload: both timestamps take the same instant.
            carteira.ImagemFundoEnderecoBoleto = new()
            {
                Bytes = request.Bytes,
                Nome = request.Nome,
                CriadoEm = hoje,
                ModificadoEm = hoje,
            };
        }
        else
        {
            carteira.ImagemFundoEnderecoBoleto.Bytes = request.Bytes;
            carteira.ImagemFundoEnderecoBoleto.Nome = request.Nome;
            carteira.ImagemFundoEnderecoBoleto.ModificadoEm = hoje;
        }

        // Persists the new or modified image together with the wallet.
        var ret = await repo.SaveChangesAsync();

        // Key example: image id 12 gives "get-bytes-arquivo_12"; the id is read from the wallet
        // after the save.
        cacheService.Remove("get-bytes-arquivo_{id}".FormatSmart(new { id = carteira.ImagemFundoEnderecoBoletoId }));
        // Interpolation yields the same text as the FormatSmart pattern, for example
        // "get-carteira-cob_7" for wallet 7.
        cacheService.Remove($"get-carteira-cob_{carteira.Id}");

        return await Response<int>.SuccessAsync(ret, "Imagem alterada com sucesso.");
    }
}
