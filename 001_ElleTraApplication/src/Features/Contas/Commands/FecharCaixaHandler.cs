/*
 * Closes the current user's receiving cash account. It moves the balance above the fixed change
 * amount into the user's configured closing destination account and records that move as a
 * transfer. The user is resolved through ICurrentUserService and loaded with their group and both
 * accounts, and a failure is returned if no user matches. When requested, a PDF receipt is built
 * from the updated account before saving. The balance changes, the new movement and the closed
 * flag are all persisted in a single SaveChangesAsync.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using ElleTra.Application.Interfaces.Context;
using ElleTra.Application.Interfaces.Services;
using ElleTra.Application.Models;
using ElleTra.Domain.Entities;
using ElleTra.Domain.Enums;
using ElleTra.Shared.Wrapper;
using AutoMapper;
using MediatR;

namespace ElleTra.Application.Features.Contas.Commands;

internal class FecharCaixaHandler(ICacheService cacheService, IMapper mapper, IElleTraContext repo, ICurrentUserService currentUserService, IServicoRelatorio servicoRelatorio, ILogger<FecharCaixaHandler> logger)
    : RepoMapperCacheHandler(cacheService, mapper, repo, logger), IRequestHandler<FecharCaixaCommand, IResponse<FileModel>>
{
    private readonly ICurrentUserService _currentUserService = currentUserService;
    private readonly IServicoRelatorio servicoRelatorio = servicoRelatorio;

    public async Task<IResponse<FileModel>> Handle(FecharCaixaCommand request, CancellationToken cancellationToken)
    {
        var usuarioId = await _currentUserService.GetUserIdAsync();

        var Usuario = await repo.Usuarios
            .Include(x => x.GrupoUsuario)
            .Include(x => x.CaixaRecebimento)
            .Include(x => x.CaixaDestinoFechamento)
            .FirstOrDefaultAsync(x => x.Id == usuarioId);

        if (Usuario is null) 
            return await Response<FileModel>.FailAsync("Usuário desconhecido.");

        var DataFechamento = DateTime.Now;

        // Only the amount above TrocoFixo leaves the account. For example, a Saldo of 500 with a
        // TrocoFixo of 100 gives 400. The destination gains 400 and the receiving account is left
        // at 100. If Saldo is below TrocoFixo, the value is negative and the balances move the
        // other way.
        var SaldoFechamento = Usuario.CaixaRecebimento.Saldo - Usuario.CaixaRecebimento.TrocoFixo;

        var Descricao = $"Fechamento de caixa. Usuário ID:{Usuario.Id} Usuário Nome: {Usuario.Nome}";

        Usuario.CaixaRecebimento.UltimoFechamento = DataFechamento;
        Usuario.CaixaDestinoFechamento.Saldo += SaldoFechamento;
        Usuario.CaixaRecebimento.Saldo -= SaldoFechamento;

        // The movement uses the same amount and timestamp as the balance updates, linking the
        // receiving account as origin and the closing destination as target.
        var NovaMovimentacao = new Movimentacao
        {
            DataHora = DataFechamento,
            TipoMovimentacao = TipoMovimentacao.Tranferencia,
            Valor = SaldoFechamento,
            ContaOrigemId = Usuario.CaixaRecebimentoId,
            ContaDestinoId = Usuario.CaixaDestinoFechamentoId,
            Descricao = Descricao,
            UsuarioId = Usuario.Id
        };

        repo.Movimentacoes.Add(NovaMovimentacao);
        
        Usuario.CaixaRecebimento.Aberto = false;

        string? fileName = null;
        byte[]? fileBytes = null; 

        // The receipt is generated from the in-memory entity, which already holds the reduced
        // balance, the closing time and the closed flag, even though these are not yet saved.
        if (request.Model.ImprimirRelatorio)
        {
            FileModel file = new();

            file.Bytes = await servicoRelatorio.GerarReciboFechamentoCaixa(Usuario.CaixaRecebimento, null);
            // The file name combines the account description with the current time in
            // day-month-year_hour-minute form.
            file.Nome = string.Format("fechamento_caixa_{0}_{1}.pdf", Usuario.CaixaRecebimento.Descricao, DateTime.Now.ToString("dd-MM-yy_HH-mm"));

            fileName = file.Nome;
            fileBytes = file.Bytes;
        }

        await repo.SaveChangesAsync();
        // When no report was requested, the returned FileModel has a null name and null bytes.
        return await Response<FileModel>.SuccessAsync(new FileModel(fileName, fileBytes));
    }
}
