/*
 * Defines a delete request for a carteira de cobrança, identified by its Id, and its MediatR
 * handler, which is built on the shared repository, mapper, cache and logger base.
 */
using AutoMapper;
using FluentValidation;
using MediatR;
using ElleTra.Application.Interfaces.Context;
using ElleTra.Shared.Wrapper;

namespace ElleTra.Application.Features.CarteirasCobranca.Commands
{
    public class ExcluirCarteiraCobrancaCommand : IRequest<IResponse>
    {
        public int Id { get; set; }

        /// <summary>
        /// The Id is supplied through the constructor, so a caller sends new
        /// ExcluirCarteiraCobrancaCommand(id).
        /// </summary>
        public ExcluirCarteiraCobrancaCommand(int id)
        {
            Id = id;
        }
    }

    internal class ExcluirCarteiraCobrancaHandler : RepoMapperCacheHandler, IRequestHandler<ExcluirCarteiraCobrancaCommand, IResponse>
    {

        public ExcluirCarteiraCobrancaHandler(ElleTra.Application.Interfaces.Services.ICacheService cacheService, IMapper mapper, IElleTraContext repo, ILogger<ExcluirCarteiraCobrancaHandler> logger) : base(cacheService, mapper, repo, logger)
        {

        }

        public Task<IResponse> Handle(ExcluirCarteiraCobrancaCommand request, CancellationToken cancellationToken) =>
            throw new NotImplementedException("Recurso estará disponível em breve...");
    }
}
