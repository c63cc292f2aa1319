/*
 * Completes a password reset. It finds the customer whose ResetSenhaToken equals the given Guid,
 * rejects the request when the stored expiry is not in the future, then stores the new hash and
 * clears both token fields. The token and its 30-minute expiry are set by the ResetarSenha
 * handler.
 */
using AutoMapper;

using FluentValidation;

using MediatR;

using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;

using ElleTra.Application.Interfaces.Context;
using ElleTra.Application.Interfaces.Services;
using ElleTra.Shared.Wrapper;

namespace ElleTra.Application.Features.Clientes.Commands.RedefinirSenha
{
    public class RedefinirSenhaCommand : IRequest<IResponse>
    {
        public Guid Token { get; set; }
        public string NovoHash { get; set; }
    }

    internal class RedefinirSenhaHandler :
         RepoMapperCacheHandler,
         IRequestHandler<RedefinirSenhaCommand, IResponse>
    {
        public RedefinirSenhaHandler(
            ICacheService cacheService,
            IMapper mapper,
            IElleTraContext repo,
            ILogger<RedefinirSenhaHandler> logger
            ) : base(cacheService, mapper, repo, logger) { }

        public async Task<IResponse> Handle(RedefinirSenhaCommand request, CancellationToken cancellationToken)
        {
            var devoto = await repo.Clientes
                .FirstOrDefaultAsync(x => x.ResetSenhaToken == request.Token);

           
            // An unknown or already used token finds no row and ends here, before the expiry
            // check.
            if (devoto == null)
            {
                return await Response.FailAsync("Token inválido");
            }

            // valida se o token não expirou
            if(devoto.ResetSenhaExpiracao <=  DateTime.Now)
            {
                return await Response.FailAsync("Token expirado");
            }

            // NovoHash is stored as given. Clearing the token and expiry afterwards makes the link
            // single-use: a second call with the same Guid no longer finds a row.
            devoto.HashSenha = request.NovoHash;
            devoto.ResetSenhaToken = null;
            devoto.ResetSenhaExpiracao = null;

            await repo.SaveChangesAsync(cancellationToken);

            return await Response.SuccessAsync();
        }
    }

}
