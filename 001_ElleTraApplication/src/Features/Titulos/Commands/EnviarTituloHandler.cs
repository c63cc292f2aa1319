/*
 * Handles EnviarTituloCommand by publishing a TitulosEmitidosEvent for the single requested title
 * id and reporting success once publishing returns. This handler makes no bank call and no
 * database write; any further work rests with the notification handlers that receive the event.
 */
using AutoMapper;
using MediatR;
using Microsoft.Extensions.Logging;
using ElleTra.Application.Features.Titulos.Events;
using ElleTra.Application.Interfaces.Context;
using ElleTra.Application.Interfaces.Factories;
using ElleTra.Application.Interfaces.Services;
using ElleTra.Shared.Wrapper;

namespace ElleTra.Application.Features.Titulos.Commands
{
    internal class EnviarTituloHandler : RepoMapperCacheHandler, IRequestHandler<EnviarTituloCommand, IResponse>
    {
        private readonly IBancoApiFactory bancoApiFactory;
        private readonly ISender sender;
        private readonly IPublisher publisher;

        public EnviarTituloHandler(ICacheService cacheService, IMapper mapper, IElleTraContext repo, IBancoApiFactory bancoApiFactory, ISender sender, ILogger<EnviarTituloHandler> logger, IPublisher publisher) : base(cacheService, mapper, repo, logger)
        {
            this.bancoApiFactory = bancoApiFactory;
            this.sender = sender;
            this.publisher = publisher;
        }

        public async Task<IResponse> Handle(EnviarTituloCommand request, CancellationToken cancellationToken)
        {
            // Publish awaits the event's notification handlers. An exception from any of them
            // lands in the catch and comes back as a failure with its message instead of the
            // success text.
            try
            {
                // Envia o evento de títulos emitidos
                await publisher.Publish(new TitulosEmitidosEvent
                {
                    TitulosIds = [request.TituloId]
                });

                // Retorna uma resposta de sucesso
                return await Response.SuccessAsync("Titulo enviado com sucesso!");
            }
            catch (Exception e)
            {
                // Retorna uma resposta de erro
                return await Response.FailAsync(e.Message);
            }
        }
    }
}
