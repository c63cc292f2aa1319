/*
 * Creates one billing title (Titulo) for a client and installation, then hands it on for bank
 * registration. The handler first checks that the client has the address and document data a bank
 * slip needs, and fails with every missing field listed at once. It then picks the wallet from the
 * installation's active contract, or else the system default wallet. It stores the title
 * unconfirmed and publishes TitulosEmitidosEvent with the new Id, and that event's handler
 * registers the slip and fills in its barcode, digitable line and state.
 */
using AutoMapper;
using MediatR;
using Microsoft.Extensions.Logging;
using ElleTra.Application.Interfaces.Context;
using ElleTra.Application.Interfaces.Factories;
using ElleTra.Application.Interfaces.Services;
using ElleTra.Application.Models.DTOs;
using ElleTra.Domain.Entities;
using ElleTra.Shared.Wrapper;
using Microsoft.EntityFrameworkCore;
using ElleTra.Domain.Enums;
using ElleTra.Application.Features.CarteirasCobranca.Queries;
using ElleTra.Application.Features.Titulos.Events;
using ElleTra.Application.Models.DTOs.Sicoob;

namespace ElleTra.Application.Features.Titulos.Commands;
/// <summary>
/// Input for a single title: Valor becomes ValorTitulo, and Consumo and Compensado are copied as
/// given.
/// </summary>
public class EmitirFaturaCommand : IRequest<IResponse<int>>
{
    public int InstalacaoId { get; set; }
    public int ClienteId { get; set; }
    public DateOnly Vencimento { get; set; }
    public decimal Valor { get; set; }
    public decimal Consumo { get; set; }
    public decimal Compensado { get; set; }

    public bool InserirDadoGD { get; set; } = true;
}
internal class EmitirFaturaHandler : RepoMapperCacheHandler, IRequestHandler<EmitirFaturaCommand, IResponse<int>>
{
    private readonly IPublisher publisher;

    public EmitirFaturaHandler(ICacheService cacheService,
                               IMapper mapper,
                               IElleTraContext repo,
                               ILogger<RepoMapperCacheHandler> logger,
                               IPublisher publisher) : base(cacheService, mapper, repo, logger)
    {
        this.publisher = publisher;
    }
    public async Task<IResponse<int>> Handle(EmitirFaturaCommand request, CancellationToken cancellationToken)
    {
        try
        {
            var cliente = await repo.Clientes
                .Include(x => x.Municipio)
                .ThenInclude(x => x.Uf)
                .FirstOrDefaultAsync(x => x.Id == request.ClienteId);

            // The checks add to this list instead of returning early, so a client missing both CEP
            // and Bairro gets two messages in one failure.
            List<string> erros = [];

            if (string.IsNullOrEmpty(cliente.EndCep))
            {
                erros.Add($"Cliente '{cliente.Nome}' sem CEP cadastrado. ID Cliente: {cliente.Id}");
            }

            if (string.IsNullOrEmpty(cliente.CpfCnpj))
            {
                erros.Add($"Cliente '{cliente.Nome}' sem CPF/CNPJ cadastrado. ID Cliente: {cliente.Id}");
            }

            if (cliente.MunicipioId == null)
            {
                erros.Add($"Cliente '{cliente.Nome}' sem Município cadastrado. ID Cliente: {cliente.Id}");
            }

            if (string.IsNullOrEmpty(cliente.EndBairro))
            {
                erros.Add($"Cliente '{cliente.Nome}' sem Bairro cadastrado. ID Cliente: {cliente.Id}");
            }

            if (string.IsNullOrEmpty(cliente.EndLogradouro))
            {
                erros.Add($"Cliente '{cliente.Nome}' sem Logradouro cadastrado. ID Cliente: {cliente.Id}");
            }

            if (erros.Count > 0)
            {
                return await Response<int>.FailAsync(erros);
            }

            // The wallet is the one of the installation's active contract, else the system's default.
            var contrato = await repo.Contratos.AsNoTracking().FirstOrDefaultAsync(x => x.InstalacaoId == request.InstalacaoId && x.Status == EstadoContrato.Ativo);
            // When no active contract exists, ContratoId stays null and the wallet falls back to
            // the one flagged PadraoSistema; if no wallet has that flag either,
            // FirstOrDefaultAsync yields 0.
            var carteiraId = contrato?.CarteiraCobrancaId ?? await repo.CarteirasCobranca.Where(x => x.PadraoSistema).Select(x => x.Id).FirstOrDefaultAsync();

            // Bank fields such as NossoNumero and CodigoBarras are left empty here;
            // TitulosEmitidosEventHandler sets them later.
            var entity = new Titulo()
            {
                ClienteId = request.ClienteId,
                ContratoId = contrato?.Id,
                CarteiraCobrancaId = carteiraId,
                DataVencimento = request.Vencimento,
                ValorTitulo = request.Valor,
                Consumo = request.Consumo,
                Compensado = request.Compensado,
                Confirmado = false
            };

            repo.Titulos.Add(entity);

            await repo.SaveChangesAsync();

            // Published only after SaveChangesAsync, because the database-generated Id is what the
            // event handler uses to reload the title.
            await publisher.Publish(new TitulosEmitidosEvent() { TitulosIds = [entity.Id] });

            return await Response<int>.SuccessAsync(entity.Id);
        }
        catch (Exception ex)
        {
            // Any failure, including one in the save or in event publishing, is logged and turned
            // into a failed response instead of being thrown.
            logger.LogError(ex, $"Erro ao emitir fatura");
            return await Response<int>.FailAsync(ex.Message);
        }
    }
}
