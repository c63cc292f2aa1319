/*
 * Marks the signed-in user's receiving cash box as open. The handler resolves the current user id
 * and loads that user with the linked cash box. It returns a failed response if the user or the
 * box is missing, and otherwise sets the open flag and the last-opening time before saving.
 */
using AutoMapper;
using MediatR;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using ElleTra.Application.Interfaces.Context;
using ElleTra.Application.Interfaces.Services;
using ElleTra.Domain.Entities;
using ElleTra.Shared.Wrapper;

namespace ElleTra.Application.Features.Contas.Commands
{
    public class AbrirCaixaCommand : IRequest<IResponse>
    {
        public AbrirCaixaCommand()
        {
        }
    }

    internal class AbrirCaixaHandler(ICacheService cacheService, IMapper mapper, IElleTraContext repo, ICurrentUserService currentUserService, ILogger<AbrirCaixaHandler> logger) : RepoMapperCacheHandler(cacheService, mapper, repo, logger), IRequestHandler<AbrirCaixaCommand, IResponse>
    {
        private readonly ICurrentUserService _currentUserService = currentUserService;

        public async Task<IResponse> Handle(AbrirCaixaCommand request, CancellationToken cancellationToken)
        {
            var usuarioId = await this._currentUserService.GetUserIdAsync();
            // The query is tracked, so the changes later made to the loaded cash box are picked up
            // by SaveChangesAsync.
            var usuario = await repo.Usuarios.Include(x => x.GrupoUsuario).Include(x => x.CaixaRecebimento).Include(x => x.CaixaDestinoFechamento).FirstOrDefaultAsync(x => x.Id == usuarioId);

            if (usuario is null)
            {
                return await Response.FailAsync("Usuário desconhecido.");
            }
            else if (usuario.CaixaRecebimento is null)
            {
                return await Response.FailAsync($"Usuário {usuario.Nome} não possui caixa de recebimento vinculado. Contate o administador.");
            }

            var caixa = usuario.CaixaRecebimento;

            // Opening a box that is already open is not rejected; it only refreshes the opening
            // time.
            caixa.Aberto = true;
            // DateTime.Now records local server time, not UTC.
            caixa.UltimaAbertura = DateTime.Now;

            await repo.SaveChangesAsync();

            return await Response.SuccessAsync();
        }
    }
}
