/*
 * Fetches a payer's boletos from the bank service tied to the default collection wallet and, when
 * Importar is set, records the ones not yet stored as new Titulo rows. The handler first resolves
 * the default CarteiraCobranca through the mediator. It then uses the wallet's TipoCobranca to
 * pick the bank service from the factory and queries by CpfCnpj and due-date range. New rows are
 * staged in one loop and committed by a single save after it. The bank's DTO list is returned
 * unchanged either way, and any exception is logged and turned into a failure response.
 */
using AutoMapper;
using FluentValidation;
using MediatR;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using ElleTra.Application.Features.CarteirasCobranca.Queries;
using ElleTra.Application.Interfaces.Context;
using ElleTra.Application.Interfaces.Factories;
using ElleTra.Application.Interfaces.Services;
using ElleTra.Application.Models.DTOs;
using ElleTra.Domain.Entities;
using ElleTra.Domain.Enums;
using ElleTra.Shared.Wrapper;
using System.Text.Json;

namespace ElleTra.Application.Features.Faturas.Queries
{
    public class BoletosPagadorQuery : IRequest<IResponse<List<TituloDto>>>
    {
        public string CpfCnpj { get; set; }
        public bool Importar { get; set; }
        /// <summary>
        /// Only read when Importar is true, where it becomes the ContratoId of every inserted
        /// title.
        /// </summary>
        public int ContratoId { get; set; }
        public DateOnly? VencInicio { get; set; }
        public DateOnly? VencFim { get; set; }
    }

    internal class BoletosPagadorQueryHandler : RepoMapperCacheHandler, IRequestHandler<BoletosPagadorQuery, IResponse<List<TituloDto>>>
    {
        private readonly IBancoApiFactory bancoApiFactory;
        private readonly ISender sender;

        public BoletosPagadorQueryHandler(ICacheService cacheService, IMapper mapper, IElleTraContext repo, ILogger<RepoMapperCacheHandler> logger, IBancoApiFactory bancoApiFactory, ISender sender) : base(cacheService, mapper, repo, logger)
        {
            this.bancoApiFactory = bancoApiFactory;
            this.sender = sender;
        }

        public async Task<IResponse<List<TituloDto>>> Handle(BoletosPagadorQuery request, CancellationToken cancellationToken)
        {
            try
            {
                // Obtendo os dados de carteira de cobrança padrão
                var rcarteira = await sender.Send(new CarteiraCobrancaPadraoQuery(), cancellationToken);
                if (!rcarteira.Succeeded)
                    return await Response<List<TituloDto>>.FailAsync(rcarteira.Messages);
                // A successful response with no data is still treated as a failure, because the
                // wallet's TipoCobranca and Id are needed below.
                if (rcarteira.Data == null)
                    return await Response<List<TituloDto>>.FailAsync("Carteira de cobrança padrão não encontrada.");

                // Consultando os boletos do pagador no banco
                CarteiraCobranca carteira = rcarteira.Data;
                var ret = await bancoApiFactory.GetBancoApiService(carteira.TipoCobranca).ConsultarBoletosPagador(request.CpfCnpj, request.VencInicio, request.VencFim);
                if (!ret.Succeeded)
                    return await Response<List<TituloDto>>.FailAsync(ret.Messages);

                if (ret.Data is null)
                    return await Response<List<TituloDto>>.FailAsync("Boletos não encontrados.");

                // Consulta o cliente
                int clienteId = await repo.Clientes.Where(x => x.CpfCnpj == request.CpfCnpj).Select(x => x.Id).FirstOrDefaultAsync();

                // Registrando os dados na tabela de títulos
                foreach (var item in ret.Data)
                {
                    // This is the import path only. A bank item whose NossoNumero already exists
                    // in Titulos is skipped, so running the same query again does not duplicate
                    // stored titles. clienteId is resolved once before the loop; it is 0 when no
                    // Cliente has this CpfCnpj, and that 0 is stored as is.
                    if (request.Importar) // somente se for importar
                    {
                        // verifica se o título já foi importado
                        if (!await repo.Titulos.AnyAsync(x => x.NossoNumero == item.NossoNumero))
                        {
                            // Insere o objeto na tabela de títulos
                            var titulo = mapper.Map<Titulo>(item);

                            // Complementando dados do título
                            titulo.ContratoId = request.ContratoId;
                            titulo.ClienteId = clienteId;
                            titulo.CarteiraCobrancaId = carteira.Id;
                            // The new Titulo starts open, whatever the bank's state, so the sync
                            // settles it. The returned DTO keeps the bank's state.
                            titulo.Estado = EstadoTitulo.EmAberto;
                            // Marks the row as coming from the bank, which keeps it out of the
                            // batch that ImprimirTitulosNaoImpressosQuery gathers.
                            titulo.Importado = true;

                            repo.Titulos.Add(titulo);
                        }
                    }
                }

                // The loop only stages the adds, and this single save commits them together. When
                // not importing, the handler writes nothing to the database.
                if (request.Importar)
                    await repo.SaveChangesAsync();

                // Returns the bank's full list, including items skipped as already imported,
                // together with the bank's messages.
                return await Response<List<TituloDto>>.SuccessAsync(ret.Data, ret.Messages);
            }
            catch (Exception e)
            {
                logger.LogError(e, e.Message);
                return await Response<List<TituloDto>>.FailAsync(e.Message);
            }
        }
    }
}
