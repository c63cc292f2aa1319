/*
 * Checks that a submitted password hash matches the stored hash of the currently signed-in user.
 * The user is found by the Id from the current-user service, and the check fails with one message
 * when no user matches that Id and with another on a wrong hash.
 */
using AutoMapper;
using MediatR;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using ElleTra.Application.Interfaces.Context;
using ElleTra.Application.Interfaces.Services;
using ElleTra.Shared.Wrapper;

namespace ElleTra.Application.Features.Usuarios.Commands
{
    public class VerificarSenhaCommand : IRequest<IResponse>
    {
        public string HashSenha { get; set; }
    }

    internal class VerificarSenhaHandler : RepoMapperCacheHandler,
        IRequestHandler<VerificarSenhaCommand, IResponse>
    {
        private readonly ICurrentUserService _currentUserService;
        public VerificarSenhaHandler(
            ICacheService cacheService,
            IMapper mapper,
            IElleTraContext repo,
            ICurrentUserService currentUserService,
            ILogger<ExcluirUsuarioHandler> logger) : base(cacheService, mapper, repo, logger)
        {
            _currentUserService = currentUserService;
        }

        /// <summary>
        /// Nothing here catches exceptions, and the result carries no data, only success or one of
        /// the two failure messages.
        /// </summary>
        public async Task<IResponse> Handle(
                        VerificarSenhaCommand request,
                        CancellationToken cancellationToken)
        {
            var userId = await _currentUserService.GetUserIdAsync();

            // A null or unknown user Id finds no row, which is reported as not authenticated.
            var usuario = await repo.Usuarios.FirstOrDefaultAsync(x => x.Id == userId);

            if (usuario == null)
            {
                return await Response.FailAsync("Usuário não autenticado");
            }

            // Both hashes are lowercased, so hashes that differ only in letter case match.
            if (usuario.SenhaHash.ToLower() != request.HashSenha.ToLower())
            {
                return await Response.FailAsync("Senha incorreta");
            }

            return await Response.SuccessAsync();
        }
    }
}
