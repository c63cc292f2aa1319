/*
 * Withdraws a given amount from a cash account into a destination account and records it as a
 * transfer made by the current user. The source account is loaded by id first. Validation then
 * runs in order: a negative amount fails, an amount above the balance fails, and a missing
 * destination id fails. An amount of zero skips the transfer entirely and the handler still
 * reports success.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using ElleTra.Application.Interfaces.Context;
using ElleTra.Application.Interfaces.Services;
using ElleTra.Application.Models.Requests;
using ElleTra.Domain.Entities;
using ElleTra.Domain.Enums;
using ElleTra.Shared.Wrapper;
using AutoMapper;
using MediatR;

namespace ElleTra.Application.Features.Contas.Commands;

/// <summary>
/// Carries the request holding the source account id, the destination account id and the amount.
/// </summary>
public class SangrarCaixaCommand : IRequest<IResponse>
{
    public SangriaCaixaRequest Model { get; init; }

    public SangrarCaixaCommand(SangriaCaixaRequest model)
    {
        Model = model;
    }
}

internal class SangrarCaixaHandler(ICacheService cacheService, IMapper mapper, IElleTraContext repo, ICurrentUserService currentUserService, ILogger<SangrarCaixaHandler> logger)
    : RepoMapperCacheHandler(cacheService, mapper, repo, logger), IRequestHandler<SangrarCaixaCommand, IResponse>
{
    private readonly ICurrentUserService currentUserService = currentUserService;

    public async Task<IResponse> Handle(SangrarCaixaCommand request, CancellationToken cancellationToken)
    {
        var usuarioId = await currentUserService.GetUserIdAsync();

        var Caixa = await repo.Contas.FindAsync(request.Model.CaixaId);

        if (request.Model.Valor < 0)
            return await Response.FailAsync("Não é possível fechar um caixa com valor negativo.");

        // With a zero amount none of the later checks run, and SaveChangesAsync is called with no
        // pending changes.
        if (request.Model.Valor != 0)
        {
            if (Caixa.Saldo < request.Model.Valor)
                return await Response.FailAsync($"O caixa não possui o valor informado. Informe um valor menor ou igual a {string.Format("{0:c2}", Caixa.Saldo)}.");

            if (request.Model.CaixaDestinoId == 0)
                return await Response.FailAsync("O caixa de destino não foi informado. Informe um caixa e tente novamente.");

            var Descrição = $"Sangria de caixa. Usuário ID:{usuarioId}";

            var CaixaDestino = await repo.Contas.FirstOrDefaultAsync(x => x.Id == request.Model.CaixaDestinoId);

            // For example, a balance of 300 and an amount of 120 leave the source at 180 and add
            // 120 to the destination. Both changes and the movement are saved together.
            CaixaDestino.Saldo += request.Model.Valor;
            Caixa.Saldo -= request.Model.Valor;

            var NovaMovimentacao = new Movimentacao()
            {
                DataHora = DateTime.Now,
                TipoMovimentacao = TipoMovimentacao.Tranferencia,
                Valor = request.Model.Valor,
                ContaOrigemId = Caixa.Id,
                ContaDestinoId = CaixaDestino.Id,
                Descricao = Descrição,
                UsuarioId = usuarioId
            };

            repo.Movimentacoes.Add(NovaMovimentacao);
        }

        await repo.SaveChangesAsync();
        return await Response.SuccessAsync();
    }
}
