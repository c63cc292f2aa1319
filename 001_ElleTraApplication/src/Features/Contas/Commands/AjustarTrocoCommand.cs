/*
 * Moves a change float between a chosen account and a cash box on behalf of the signed-in user.
 * The handler loads the operator and checks both ids and a positive amount. It then shifts the
 * amount between the two balances in the direction given by TipoAjusteTroco, changes the cash
 * box's fixed change by the same amount, and records the transfer as a Movimentacao. The balance
 * changes and the new movement are written by the single SaveChangesAsync at the end, so any
 * failed response returned before it leaves nothing saved.
 */
using AutoMapper;
using MediatR;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using ElleTra.Application.Interfaces.Context;
using ElleTra.Application.Interfaces.Services;
using ElleTra.Application.Models.Requests;
using ElleTra.Domain.Entities;
using ElleTra.Domain.Enums;
using ElleTra.Shared.Wrapper;

namespace ElleTra.Application.Features.Contas.Commands
{
    public record AjustarTrocoCommand(AjusteTrocoRequest Model) : IRequest<IResponse>;

    internal class AjustarTrocoHandler(ICacheService cacheService, IMapper mapper, IElleTraContext repo, ICurrentUserService currentUserService, ILogger<AjustarTrocoHandler> logger) : RepoMapperCacheHandler(cacheService, mapper, repo, logger), IRequestHandler<AjustarTrocoCommand, IResponse>
    {
        private readonly ICurrentUserService _currentUserService = currentUserService;

        public async Task<IResponse> Handle(AjustarTrocoCommand request, CancellationToken cancellationToken)
        {
            var usuarioId = await this._currentUserService.GetUserIdAsync();
            var usuario = await repo.Usuarios.Include(x => x.GrupoUsuario).Include(x => x.CaixaRecebimento).Include(x => x.CaixaDestinoFechamento).FirstOrDefaultAsync(x => x.Id == usuarioId);

            if (usuario is null)
            {
                return await Response.FailAsync("Usuário operador não encontrado.");
            }

            // CaixaId is the cash box whose float changes; CaixaEscolhidoId is the other account
            // the money comes from or goes to.
            var Caixa = await repo.Contas.FindAsync(request.Model.CaixaId);

            if (request.Model.CaixaId <= 0 || request.Model.CaixaEscolhidoId <= 0)
            {
                return await Response.FailAsync("Os caixas/contas não foram informados corretamente.");
            }
            else if (request.Model.Valor <= decimal.Zero)
            {
                return await Response.FailAsync("Não é possível ajustar o troco de um caixa com valor negativo ou zerado.");
            }

            if (request.Model.Valor != decimal.Zero)
            {
                string Descrição = $"Ajuste de troco de caixa. Usuário ID:{usuarioId} Usuário Nome: {usuario.Nome}";
                //atualiza caixa e conta
                var Conta = await repo.Contas.FirstOrDefaultAsync(x => x.Id == request.Model.CaixaEscolhidoId);
                if (Caixa is null || Conta is null)
                {
                    return await Response.FailAsync("Os caixas/contas não foram informados corretamente.");
                }
                if (request.Model.TipoAjusteTroco == TipoAjusteTroco.Aumentar)
                {
                    // Increasing the float draws from the chosen account, which must hold at least
                    // the amount. For example, Conta 500, and Caixa 200 with TrocoFixo 100, with
                    // Valor 50 end as Conta 450, Caixa 250 and TrocoFixo 150.
                    if (Conta.Saldo < request.Model.Valor)
                    {
                        return await Response.FailAsync($"{Conta.Descricao} não possui saldo suficiente. Saldo atual: {Conta.Saldo:C2}");
                    }
                    Conta.Saldo = Conta.Saldo - request.Model.Valor;
                    Caixa.Saldo = Caixa.Saldo + request.Model.Valor;
                    Caixa.TrocoFixo = Caixa.TrocoFixo + request.Model.Valor;

                }
                else if (request.Model.TipoAjusteTroco == TipoAjusteTroco.Diminuir)
                {
                    // Decreasing returns money to the chosen account; the check is made against
                    // the cash box's whole balance, not its TrocoFixo.
                    if (Caixa.Saldo < request.Model.Valor)
                    {
                        return await Response.FailAsync($"{Caixa.Descricao} não possui saldo suficiente. Saldo atual: {Caixa.Saldo:C2}");
                    }

                    Conta.Saldo = Conta.Saldo + request.Model.Valor;
                    Caixa.Saldo = Caixa.Saldo - request.Model.Valor;
                    Caixa.TrocoFixo = Caixa.TrocoFixo - request.Model.Valor;
                }
                else
                {
                    // Any other enum value throws before anything is added or saved.
                    throw new InvalidOperationException("Algo deu errado.");
                }

                //cria movimentação
                var Mov = new Movimentacao
                {
                    ContaOrigemId = request.Model.TipoAjusteTroco == TipoAjusteTroco.Aumentar ? Conta.Id : Caixa.Id,
                    ContaDestinoId = request.Model.TipoAjusteTroco == TipoAjusteTroco.Diminuir ? Conta.Id : Caixa.Id,
                    DataHora = DateTime.Now,
                    /*Tipo de Movimentação = Ajuste de CC*/
                    TipoMovimentacao = TipoMovimentacao.AjustesCC,
                    Valor = request.Model.Valor,
                    Descricao = Descrição,
                    UsuarioId = usuarioId
                };

                // Origin and destination follow the direction: Aumentar records a move from the
                // account to the cash box, and Diminuir a move from the cash box to the account,
                // with the positive Valor in both cases.
                repo.Movimentacoes.Add(Mov);
            }

            await repo.SaveChangesAsync();
            return await Response.SuccessAsync();
        }
    }
}
