/*
 * Soft-deletes an installation after checking that no contract still depends on it. The checks run
 * in order: the installation exists, no active contract references it, and no contract for it
 * holds an open title. Each check returns early with its own message, so later queries run only
 * when earlier checks pass.
 */
using AutoMapper;
using FluentValidation;
using MediatR;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using ElleTra.Application.Interfaces.Context;
using ElleTra.Application.Interfaces.Services;
using ElleTra.Application.Models.DTOs;
using ElleTra.Domain.Entities;
using ElleTra.Domain.Enums;
using ElleTra.Shared.Wrapper;

namespace ElleTra.Application.Features.Instalacoes.Commands
{
    internal class ExcluirInstalacaoCommandHandler(
        ICacheService cacheService,
        IMapper mapper,
        IElleTraContext repo,
        ILogger<ExcluirInstalacaoCommandHandler> logger)
        : RepoMapperCacheHandler(cacheService, mapper, repo, logger), IRequestHandler<ExcluirInstalacaoCommand, IResponse>
    {
        public async Task<IResponse> Handle(ExcluirInstalacaoCommand request, CancellationToken cancellationToken)
        {
            try
            {
                // The lookup is tracked so that setting Excluido later is saved; it does not
                // filter Excluido, so an already-deleted installation passes and is flagged again.
                var instalacao = await repo.Instalacoes.FirstOrDefaultAsync(x => x.Id == request.Id);

                if (instalacao == null)
                {
                    return await Response.FailAsync("Instalação não encontrada.");
                }

                // 2. Verificar se pertence a um contrato com status "Ativo"
                var possuiContratoAtivo = await repo.Contratos.AnyAsync(x =>
                    x.InstalacaoId == request.Id
                    && x.Status == ElleTra.Domain.Enums.EstadoContrato.Ativo);

                // Any contract in Ativo status blocks deletion, whatever the state of its titles.
                if (possuiContratoAtivo)
                {
                    return await Response.FailAsync("Não é possível excluir a instalação, pois ela está vinculada a um contrato ativo.");
                }

                // 3. Verificar se pertence a um contrato que tenha títulos não "Baixados", não "Liquidados" e não "Cancelados"
                var possuiTitulosPendentes = await repo.Contratos.AnyAsync(x =>
                    x.InstalacaoId == request.Id
                    && x.Titulos.Any(t =>
                            t.Estado != EstadoTitulo.Baixado &&
                            t.Estado != EstadoTitulo.Liquidado &&
                            t.Estado != EstadoTitulo.Cancelado
                    )
                );

                // A contract blocks deletion if any one of its titles is in a state other than
                // Baixado, Liquidado or Cancelado; a contract with no titles never matches.
                if (possuiTitulosPendentes)
                {
                    return await Response.FailAsync("Não é possível excluir a instalação, pois ela está vinculada a um contrato que possui títulos não baixados ou não liquidados.");
                }

                // 4. Se passar por todas as validações, realiza o Soft Delete
                instalacao.Excluido = true;

                // The row stays in the table with its flag set, so contracts and titles that
                // reference it are left untouched.
                await repo.SaveChangesAsync(cancellationToken);

                return await Response.SuccessAsync();
            }
            catch (Exception ex)
            {
                return await Response.FailAsync(ex.Message);
            }
        }
    }

}
