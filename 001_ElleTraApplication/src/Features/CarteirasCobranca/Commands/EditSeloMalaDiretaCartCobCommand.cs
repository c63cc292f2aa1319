/*
 * Sets or replaces a carteira de cobrança's mala direta stamp image. The tracked carteira is
 * loaded with its stamp, and a missing carteira yields a failure. A new image record is created
 * when there is none, otherwise the existing one's bytes, name and modification time are
 * overwritten. After saving, the image-bytes cache entry and the carteira cache entry are evicted.
 * The handler returns the number of entries written, with "Imagem alterada com sucesso."
 */
using AutoMapper;
using FluentValidation;
using MediatR;
using Microsoft.EntityFrameworkCore;
using ElleTra.Application.Interfaces.Context;
using ElleTra.Application.Interfaces.Services;
using ElleTra.Shared.Wrapper;

namespace ElleTra.Application.Features.CarteirasCobranca.Commands
{
    public class EditSeloMalaDiretaCartCobCommand : IRequest<IResponse<int>>
    {
        /// <summary>
        /// Id of the carteira de cobrança whose stamp is being set.
        /// </summary>
        public int CatCobId { get; set; }
        public byte[] Bytes { get; set; }
        public string Nome { get; set; }
    }

    internal class EditSeloMalaDiretaCartCobHandler : RepoMapperCacheHandler, IRequestHandler<EditSeloMalaDiretaCartCobCommand, IResponse<int>>
    {

        public EditSeloMalaDiretaCartCobHandler(ICacheService cacheService, IMapper mapper, IElleTraContext repo, ILogger<EditSeloMalaDiretaCartCobHandler> logger) : base(cacheService, mapper, repo, logger)
        {

        }

        public async Task<IResponse<int>> Handle(EditSeloMalaDiretaCartCobCommand request, CancellationToken cancellationToken)
        {
            try
            {

                // Tracked with the stamp included, so the update branch edits the stored row
                // instead of adding another.
                var carteira = await repo.CarteirasCobranca
                    .Include(x => x.SeloMalaDireta)
                    .FirstOrDefaultAsync(x => x.Id.Equals(request.CatCobId), cancellationToken);

                if (carteira is null)
                {
                    return await Response<int>.FailAsync("Carterira de cobrança não encontrado.");
                }

                var agora = DateTime.Now;

                if (carteira.SeloMalaDireta is null)
                {
                    carteira.SeloMalaDireta = new()
                    {
                        Bytes = request.Bytes,
                        Nome = request.Nome,
                        CriadoEm = agora,
                        ModificadoEm = agora
                    };
                }
                else
                {
                    carteira.SeloMalaDireta.Bytes = request.Bytes;
                    carteira.SeloMalaDireta.Nome = request.Nome;
                    // Only ModificadoEm is refreshed; CriadoEm keeps the first upload's time.
                    carteira.SeloMalaDireta.ModificadoEm = agora;
                }

                var res = await repo.SaveChangesAsync(cancellationToken);

                // Evicted after the save, so a stamp created just now already has its key in
                // SeloMalaDiretaId when the cache key is built.
                cacheService.Remove($"get-bytes-arquivo_{carteira.SeloMalaDiretaId}");
                cacheService.Remove($"get-carteira-cob_{carteira.Id}");

                return await Response<int>.SuccessAsync(res, "Imagem alterada com sucesso.");
            }
            catch (Exception ex)
            {
                // Database and other exceptions are returned as a failed response with the
                // exception message instead of being thrown.
                return await Response<int>.FailAsync(ex.Message);
            }
        }
    }
}
