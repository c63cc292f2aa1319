/*
 * Sets or replaces the logo/address image printed on a carteira de cobrança's boleto. The handler
 * loads the tracked carteira with its image and fails if the carteira is missing. It then creates
 * an image record or overwrites the existing one, and saves. Finally it evicts two cache entries,
 * the image bytes keyed by the image's Id and the carteira itself, so later reads see the new
 * image. It returns the number of entries SaveChanges wrote, and any exception becomes a failed
 * response.
 */
using AutoMapper;
using FluentValidation;
using MediatR;
using Microsoft.EntityFrameworkCore;
using ElleTra.Application.Interfaces.Context;
using ElleTra.Application.Interfaces.Factories;
using ElleTra.Application.Interfaces.Services;
using ElleTra.Application.Models.DTOs;
using ElleTra.Application.Models.Requests.PagPix;
using ElleTra.Shared.Wrapper;

namespace ElleTra.Application.Features.CarteirasCobranca.Commands
{
    internal class EditLogoBoletoCommandHandler : RepoMapperCacheHandler, IRequestHandler<EditLogoBoletoCommand, IResponse<int>>
    {

        public EditLogoBoletoCommandHandler(ICacheService cacheService, IMapper mapper, IElleTraContext repo, ILogger<EditLogoBoletoCommandHandler> logger) : base(cacheService, mapper, repo, logger)
        {

        }

        public async Task<IResponse<int>> Handle(EditLogoBoletoCommand request, CancellationToken cancellationToken)
        {
            try
            {

                // The query is tracked and includes the image, so the existing row can be edited
                // in place and the cancellation token reaches the database call.
                var carteira = await repo.CarteirasCobranca
                    .Include(x => x.LogoEnderecoBoleto)
                    .FirstOrDefaultAsync(x => x.Id.Equals(request.CatCobId), cancellationToken);

                if(carteira is null)
                {
                    return await Response<int>.FailAsync("Carterira de cobrança não encontrado.");
                }

                var agora = DateTime.Now;

                if(carteira.LogoEnderecoBoleto is null)
                {
                    carteira.LogoEnderecoBoleto = new()
                    {
                        Bytes = request.Bytes,
                        Nome = request.Nome,
                        CriadoEm = agora,
                        ModificadoEm = agora
                    };
                }
                else
                {
                    carteira.LogoEnderecoBoleto.Bytes = request.Bytes;
                    carteira.LogoEnderecoBoleto.Nome = request.Nome;
                    // CriadoEm is left untouched, so it still records when the first image was
                    // stored.
                    carteira.LogoEnderecoBoleto.ModificadoEm = agora;
                }

                // res is the count of entries written; for example, it is 1 when only an existing
                // image row changes.
                var res = await repo.SaveChangesAsync(cancellationToken);

                // LogoEnderecoBoletoId is read after the save so that the key of a newly created
                // image has already been set on the carteira.
                cacheService.Remove($"get-bytes-arquivo_{carteira.LogoEnderecoBoletoId}");
                cacheService.Remove($"get-carteira-cob_{carteira.Id}");

                return await Response<int>.SuccessAsync(res, "Imagem alterada com sucesso.");
            }
            catch (Exception ex)
            {
                return await Response<int>.FailAsync(ex.Message);
            }
        }
    }
}
