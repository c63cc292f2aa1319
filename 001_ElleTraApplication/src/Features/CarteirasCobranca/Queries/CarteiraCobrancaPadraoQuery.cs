/*
 * Looks up the one billing portfolio flagged as the system default (PadraoSistema), with its Banco
 * and ArquivoCertificado loaded, and returns it wrapped in a response. MediatR routes the
 * parameterless query to the handler. The handler hands the EF Core lookup to the cache service as
 * a delegate, under a fixed key with a 15-day expiry. A null result becomes a failure response,
 * and any exception is logged and returned as a failure carrying its message.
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
    public class CarteiraCobrancaPadraoQuery : IRequest<IResponse<CarteiraCobranca>>
    { }

    internal class CarteiraCobrancaPadraoQueryHandler : RepoMapperCacheHandler, IRequestHandler<CarteiraCobrancaPadraoQuery, IResponse<CarteiraCobranca>>
    {
        public CarteiraCobrancaPadraoQueryHandler(
            ICacheService cacheService,
            IMapper mapper,
            IElleTraContext repo,
            ILogger<RepoMapperCacheHandler> logger)
            : base(cacheService, mapper, repo, logger)
        {
        }

        public async Task<IResponse<CarteiraCobranca>> Handle(CarteiraCobrancaPadraoQuery request, CancellationToken cancellationToken)
        {
            try
            {
                // A local function, so the query body runs only when the cache service invokes it.
                // FirstOrDefaultAsync yields null rather than throwing when no row has
                // PadraoSistema set.
                Task<CarteiraCobranca> work()
                {
                    return repo.CarteirasCobranca
                        .AsNoTracking()
                        .Include(c => c.Banco)
                        .Include(c => c.ArquivoCertificado)
                        .FirstOrDefaultAsync(c => c.PadraoSistema);
                }

                // The key contains no parameters, so every caller shares one entry, and the expiry
                // is fifteen days from the local clock at the time of the call.
                var response = await cacheService.GetOrSetDataAsync("get-carteira-cob-padrao", work,
                    DateTimeOffset.Now.AddDays(15));

                if (response is null)
                    return Response<CarteiraCobranca>.Fail("Carteira de cobrança padrão não encontrada.");

                return Response<CarteiraCobranca>.Success(response);
            }
            catch (Exception ex)
            {
                logger.LogError(ex, ex.Message);
                return await Response<CarteiraCobranca>.FailAsync(ex.Message);
            }
        }
    }
}
