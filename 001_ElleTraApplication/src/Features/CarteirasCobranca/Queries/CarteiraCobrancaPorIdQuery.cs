/*
 * Loads one billing portfolio by Id with its certificate file, boleto logo, bank, PIX write-off
 * portfolio and destination account, and returns it mapped to CarteiraCobrancaDto. The handler
 * passes the EF Core query to the cache service as a delegate keyed per Id, so each Id gets its
 * own cache entry with a 15-day expiry. Exceptions become a failure response carrying the
 * exception message.
 */
using AutoMapper;
using FluentValidation;
using MediatR;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using ElleTra.Application.Interfaces.Context;
using ElleTra.Application.Interfaces.Services;
using ElleTra.Application.Models.DTOs;
using ElleTra.Application.Models.DTOs.Relatorios;
using ElleTra.Domain.Entities;
using ElleTra.Shared.Wrapper;
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace ElleTra.Application.Features.CarteirasCobranca.Queries
{
    public class CarteiraCobrancaPorIdQuery : IRequest<IResponse<CarteiraCobrancaDto>>
    {
        public int Id { get; set; }

        public CarteiraCobrancaPorIdQuery(int id)
        {
            Id = id;
        }
    }

    internal class CarteiraCobrancaPorIdHandler : RepoMapperCacheHandler, IRequestHandler<CarteiraCobrancaPorIdQuery, IResponse<CarteiraCobrancaDto>>
    {
        public CarteiraCobrancaPorIdHandler(
            ICacheService cacheService,
            IMapper mapper,
            IElleTraContext repo,
            ILogger<CarteiraCobrancaPorIdHandler> logger)
            : base(cacheService, mapper, repo, logger)
        {
        }

        public async Task<IResponse<CarteiraCobrancaDto>> Handle(CarteiraCobrancaPorIdQuery request, CancellationToken cancellationToken)
        {
            try
            {
                // The lambda captures request.Id, so the delegate filters on the Id of the current
                // request. AsNoTracking fits here because the entity is only mapped, never saved.
                Task<CarteiraCobranca> work()
                {
                    return repo.CarteirasCobranca
                    .AsNoTracking()
                    .Include(x => x.ArquivoCertificado)
                    .Include(x => x.LogoEnderecoBoleto)
                    .Include(x => x.Banco)
                    .Include(x => x.CarteiraParaBaixaViaPix)
                    .Include(x => x.DestinoConta)
                    .FirstOrDefaultAsync(x => x.Id == request.Id);
                }

                // The key embeds the Id: for example, Id 42 gives "get-carteira-cob_42", which
                // keeps portfolios from overwriting each other's entries.
                CarteiraCobranca carteira = await cacheService.GetOrSetDataAsync($"get-carteira-cob_{request.Id}", work,
                        DateTimeOffset.Now.AddDays(15));
                // Unlike the default-portfolio query, a missing row is not turned into a failure
                // here. Whatever the mapper produces for a null carteira is returned as success.
                var dto = mapper.Map<CarteiraCobrancaDto>(carteira);

                return (await Response<CarteiraCobrancaDto>.SuccessAsync(dto));
            }
            catch (Exception ex)
            {
                return await Response<CarteiraCobrancaDto>.FailAsync(ex.Message);
            }
        }
    }
}
