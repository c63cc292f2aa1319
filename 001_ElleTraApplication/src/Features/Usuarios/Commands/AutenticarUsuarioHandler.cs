/*
 * Authenticates a user by email and password hash. The user record, including GrupoUsuario, is
 * obtained through the cache service with a 30-day absolute expiration, and the stored hash is
 * compared with the request's hash. An unknown email and a wrong hash both produce the same
 * failure message.
 */
using AutoMapper;
using MediatR;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using ElleTra.Application.Extentions;
using ElleTra.Application.Interfaces.Context;
using ElleTra.Application.Interfaces.Services;
using ElleTra.Application.Models.DTOs;
using ElleTra.Domain.Entities;
using ElleTra.Shared.Wrapper;

namespace ElleTra.Application.Features.Usuarios.Commands
{

    internal class AutenticarUsuarioHandler : RepoMapperCacheHandler,
        IRequestHandler<AutententicarUsuario, IResponse<Usuario>>
    {
        public AutenticarUsuarioHandler(
            ICacheService cacheService,
            IMapper mapper,
            IElleTraContext repo,
            ILogger<AutenticarUsuarioHandler> logger) : base(cacheService, mapper, repo, logger)
        {
        }

        public async Task<IResponse<Usuario>> Handle(
                    AutententicarUsuario request,
                    CancellationToken cancellationToken)
        {
            if (request == null)
            {
                return await Response<Usuario>
                    .FailAsync("request null");
            }

            // The database read is wrapped in a factory so that the cache service runs it only
            // when it needs fresh data.
            Func<Task<Usuario>> factory = () => repo.Usuarios
                .AsNoTracking()
                .Include(X => X.GrupoUsuario)
                .FirstOrDefaultAsync(x => x.Email == request.Email);

            // The key embeds the email, so each address has its own cache entry.
            var usuario = await cacheService.GetOrSetDataAsync<Usuario>(
                key: "get-usuario_{0}".FormatWithValues(request.Email),
                dataReceiveFactory: factory!,
                absoluteExpiration: DateTimeOffset.Now.AddDays(30));

            // The comparison ignores case, so hashes that differ only in letter case match.
            if (usuario == null || usuario.SenhaHash.ToLower() != request.SenhaHash.ToLower())
            {
                return await Response<Usuario>
                    .FailAsync("Credenciais inválidas.");
            }


            // On success, the entity itself is returned, including SenhaHash and the loaded group.
            return Response<Usuario>.Success(usuario);


        }
    }
}
