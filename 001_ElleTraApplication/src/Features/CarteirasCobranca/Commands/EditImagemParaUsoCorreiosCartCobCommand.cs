/*
 * Sets the image a billing wallet keeps as ImagemParaUsoCorreios. The wallet is loaded tracked
 * with that image. If it is absent, a new record is created with the request's bytes, name and
 * creation time; otherwise bytes and name are overwritten, and both paths stamp the modification
 * time. After the save, the image's bytes cache entry and the wallet's cache entry are removed so
 * later reads reload them. A missing wallet or an exception returns a failed response; success
 * returns the written-entry count.
 */
using AutoMapper;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using ElleTra.Application.Interfaces.Context;
using ElleTra.Application.Interfaces.Services;
using ElleTra.Shared.Wrapper;
using SmartFormat.Extensions;
using SmartFormat;
using ElleTra.Domain.Entities;

namespace ElleTra.Application.Features.CarteirasCobranca.Commands;

/// <summary>
/// Altera a imagem para uso dos Correios
/// </summary>
public class EditImagemParaUsoCorreiosCartCobCommand : IRequest<IResponse<int>>
{
    /// <summary>
    /// Id of the billing wallet whose image is replaced with Bytes and Nome.
    /// </summary>
    public int CatCobId { get; set; }
    public byte[]? Bytes { get; set; }
    public string? Nome { get; set; }
}

/// <summary>
/// Handler
/// </summary>
internal class EditImagemParaUsoCorreiosCartCobHandler : RepoMapperCacheHandler, IRequestHandler<EditImagemParaUsoCorreiosCartCobCommand, IResponse<int>>
{
    /// <summary>
    /// Construtor
    /// </summary>
    /// <param name="cacheService"></param>
    /// <param name="mapper"></param>
    /// <param name="repo"></param>
    /// <param name="logger"></param>
    public EditImagemParaUsoCorreiosCartCobHandler(
        ICacheService cacheService,
        IMapper mapper,
        IElleTraContext repo,
        ILogger<EditImagemParaUsoCorreiosCartCobHandler> logger)
        : base(cacheService, mapper, repo, logger) { }


    /// <summary>
    /// Método que edita
    /// </summary>
    /// <param name="request"></param>
    /// <param name="cancellationToken"></param>
    /// <returns></returns>
    public async Task<IResponse<int>> Handle(EditImagemParaUsoCorreiosCartCobCommand request, CancellationToken cancellationToken)
    {
        try
        {
            var carteira = await repo.CarteirasCobranca
                .Include(x => x.ImagemParaUsoCorreios)
                .FirstOrDefaultAsync(x => x.Id.Equals(request.CatCobId), cancellationToken);

            if (carteira == null)
            {
                return await Response<int>.FailAsync("Carterira de cobrança não encontrado.");
            }

            // Shared timestamp: for a new record, CriadoEm and ModificadoEm end up equal.
            var hoje = DateTime.Now;

            if (carteira.ImagemParaUsoCorreios == null)
            {
                carteira.ImagemParaUsoCorreios = new()
                {
                    Bytes = request.Bytes,
                    Nome = request.Nome,
                    CriadoEm = hoje,
                };
            }
            else
            {
                carteira.ImagemParaUsoCorreios.Bytes = request.Bytes;
                carteira.ImagemParaUsoCorreios.Nome = request.Nome;
            }

            // Placed after the branch so both the created and the overwritten image receive it.
            carteira.ImagemParaUsoCorreios.ModificadoEm = hoje;

            var ret = await repo.SaveChangesAsync(cancellationToken);

            // Uses the image id the wallet holds after saving; for example, id 12 clears
            // "get-bytes-arquivo_12".
            cacheService.Remove("get-bytes-arquivo_{id}".FormatSmart(new { id = carteira.ImagemParaUsoCorreiosId }));
            cacheService.Remove($"get-carteira-cob_{carteira.Id}");

            return await Response<int>.SuccessAsync(ret, "Imagem alterada com sucesso.");
        }

        catch (Exception e)
        {
            // Any exception, whether from the query or the save, becomes a failed response with
            // its message.
            return await Response<int>.FailAsync(e.Message);
        }
    }
}
