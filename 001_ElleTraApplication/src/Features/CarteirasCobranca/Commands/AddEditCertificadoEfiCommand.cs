/*
 * Attaches or replaces the certificate file of a billing wallet. The wallet is loaded tracked
 * together with its ArquivoCertificado. When that is null, a new record is built from the
 * request's bytes and name; otherwise the existing record is overwritten in place. Both paths then
 * stamp the modification time, save, and drop the wallet's cache entry, because the cached print
 * view includes the certificate. A missing wallet or an exception produces a failed response.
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
/// Adiciona ou altera o certificado EFI
/// </summary>
public class AddEditCertificadoEfiCommand : IRequest<Response<int>>
{
    /// <summary>
    /// Id of the billing wallet whose certificate is set.
    /// </summary>
    public int CatCobId { get; set; }
    public byte[]? Bytes { get; set; }
    public string? Nome { get; set; }
}

/// <summary>
/// Handler
/// </summary>
internal class AddEditCertificadoEfiHandler : RepoMapperCacheHandler, IRequestHandler<AddEditCertificadoEfiCommand, Response<int>>
{
    /// <summary>
    /// Construtor
    /// </summary>
    /// <param name="cacheService"></param>
    /// <param name="mapper"></param>
    /// <param name="repo"></param>
    /// <param name="logger"></param>
    public AddEditCertificadoEfiHandler(
        ICacheService cacheService,
        IMapper mapper,
        IElleTraContext repo,
        ILogger<AddEditCertificadoEfiHandler> logger)
        : base(cacheService, mapper, repo, logger) { }


    /// <summary>
    /// Método que edita
    /// </summary>
    /// <param name="request"></param>
    /// <param name="cancellationToken"></param>
    /// <returns></returns>
    public async Task<Response<int>> Handle(AddEditCertificadoEfiCommand request, CancellationToken cancellationToken)
    {
        try
        {
            var carteira = await repo.CarteirasCobranca
                .Include(x => x.ArquivoCertificado)
                .FirstOrDefaultAsync(x => x.Id.Equals(request.CatCobId), cancellationToken);

            if (carteira == null)
            {
                return await Response<int>.FailAsync("Carterira de cobrança não encontrado.");
            }

            // One timestamp for the whole call, so a new record gets identical CriadoEm and
            // ModificadoEm.
            var hoje = DateTime.Now;

            if (carteira.ArquivoCertificado == null)
            {
                carteira.ArquivoCertificado = new()
                {
                    Bytes = request.Bytes,
                    Nome = request.Nome,
                    CriadoEm = hoje,
                };
            }
            else
            {
                carteira.ArquivoCertificado.Bytes = request.Bytes;
                carteira.ArquivoCertificado.Nome = request.Nome;
            }

            // Runs after either branch, so new and replaced certificates both get the modification
            // time.
            carteira.ArquivoCertificado.ModificadoEm = hoje;

            // SaveChangesAsync returns how many entries it wrote; that count, not the wallet id,
            // is the response data.
            var ret = await repo.SaveChangesAsync(cancellationToken);

            // Same key format the print query reads; for example, wallet 7 gives
            // "get-carteira-cob_7".
            var key = "get-carteira-cob_{id}".FormatSmart(new { id = carteira.Id });

            await cacheService.Remove(key);

            return await Response<int>.SuccessAsync(ret, "Certificado EFI alterado com sucesso.");
        }

        catch (Exception e)
        {
            return await Response<int>.FailAsync(e.Message);
        }
    }
}
