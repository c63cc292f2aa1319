using AutoMapper;
using FluentValidation;
using MediatR;
using Microsoft.EntityFrameworkCore;
using ElleTra.Application.Features.CarteirasCobranca.Queries;
using ElleTra.Application.Interfaces.Context;
using ElleTra.Application.Interfaces.Factories;
using ElleTra.Application.Interfaces.Services;
using ElleTra.Shared.Wrapper;

namespace ElleTra.Application.Features.CarteirasCobranca.Commands
{
    public class SincronizarTitulosCommand : IRequest<IResponse<int>>
    {
        public int CarteiraId { get; set; }
    }

    internal class SincronizarTitulosHandler : RepoMapperCacheHandler , IRequestHandler<SincronizarTitulosCommand, IResponse<int>>
    {
        private readonly IBancoApiFactory bancoApiFactory;
        private readonly ISender sender;

        public SincronizarTitulosHandler(ICacheService cacheService, IMapper mapper, IElleTraContext repo, IBancoApiFactory bancoApiFactory, ISender sender, ILogger<SincronizarTitulosHandler> logger) : base(cacheService, mapper, repo, logger)
        {
            this.bancoApiFactory = bancoApiFactory;
            this.sender = sender;
        }

        public async Task<IResponse<int>> Handle(SincronizarTitulosCommand request, CancellationToken cancellationToken)
        {
            try
            {
                var query = await sender.Send(new CarteiraCobrancaPorIdQuery(request.CarteiraId));

                if (!query.Succeeded)
                {
                    return await Response<int>.FailAsync(query.Messages);
                }

                var carteira = query.Data;

                if (carteira is null)
                {
                    return await Response<int>.FailAsync("Carteira de cobrança não encontrada. ID: " + request.CarteiraId);
                }

                var api = bancoApiFactory.GetBancoApiService(carteira.TipoCobranca);



                var titulos = await repo.Titulos.Where(x => x.CarteiraCobrancaId == request.CarteiraId).ToListAsync();
                List<string> response = new();

                foreach (var titulo in titulos)
                {
                    
                }

                if (response.Any())
                {
                    return await Response<int>.FailAsync(response);
                }

                return await Response<int>.SuccessAsync();
            }
            catch (Exception ex)
            {
                return await Response<int>.FailAsync(new List<string> { ex.Message, ex.StackTrace });
            }
            
        }
    }
}
