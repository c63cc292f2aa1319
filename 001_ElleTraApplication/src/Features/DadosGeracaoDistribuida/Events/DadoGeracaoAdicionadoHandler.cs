/*
 * Reacts to a DadoGeracaoAdicionadoEvent by issuing a boleto for the new generation data and
 * announcing it. The handler finds the active contract for the data's installation and picks a
 * bank API service by its CarteiraCobranca's TipoCobranca. It asks that service for a boleto due
 * seven days from today, stores the returned title, then publishes TitulosEmitidosEvent with the
 * title's Id. A failed result is logged and ends the handler. Exceptions are logged and swallowed,
 * so whoever publishes the event never sees a failure.
 */
using AutoMapper;
using MediatR;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using ElleTra.Application.Interfaces.Context;
using ElleTra.Application.Interfaces.Factories;
using ElleTra.Application.Interfaces.Services;
using ElleTra.Application.Features.Titulos.Events;
using ElleTra.Application.Models.DTOs;
using ElleTra.Domain.Entities;
using ElleTra.Domain.Enums;

namespace ElleTra.Application.Features.DadosGeracaoDistribuida.Events;

internal class DadoGeracaoAdicionadoHandler : RepoMapperCacheHandler, INotificationHandler<DadoGeracaoAdicionadoEvent>
{
	private readonly IPublisher publisher;
	private readonly ISender sender;
	private readonly IBancoApiFactory bancoApiFactory;

	public DadoGeracaoAdicionadoHandler(ICacheService cacheService, IMapper mapper, IElleTraContext repo, ILogger<DadoGeracaoAdicionadoHandler> logger,
		IPublisher publisher, ISender sender, IBancoApiFactory bancoApiFactory)
		: base(cacheService, mapper, repo, logger)
	{
		this.publisher = publisher;
		this.sender = sender;
		this.bancoApiFactory = bancoApiFactory;
	}

	public async Task Handle(DadoGeracaoAdicionadoEvent notification, CancellationToken cancellationToken)
	{
		try
		{
			Contrato c = await repo.Contratos.Include(x => x.CarteiraCobranca).FirstOrDefaultAsync(x => x.Status == EstadoContrato.Ativo && x.Instalacao.NumeroInstalacao == notification.Dado.Instalacao);

			// Example: if handled on a Monday, the due date is the following Monday;
			// DateTime.Today gives the server's local date.
			DateOnly dtVencimento = DateOnly.FromDateTime(DateTime.Today.AddDays(7));
			//Gerar Boleto
			IBancoApiService service = bancoApiFactory.GetBancoApiService(c.CarteiraCobranca.TipoCobranca);
			ItemPropectoCobrancaDto model = this.mapper.Map<ItemPropectoCobrancaDto>(notification.Dado);
			var result = await service.GerarBoletoFatura(model, notification.Dado.PeriodoMes, notification.Dado.PeriodoAno, dtVencimento);
			if (!result.Succeeded)
			{
				logger.LogError(string.Join(Environment.NewLine, result.Messages));
				return;
			}
			repo.Titulos.Add(result.Data);
			// The title is saved before publishing so that its Id is read after the save when the
			// event carries it.
			await repo.SaveChangesAsync(cancellationToken);
			await publisher.Publish(new TitulosEmitidosEvent { TitulosIds = [result.Data.Id] }, cancellationToken);
		}
		catch (Exception ex)
		{
			logger.LogError(ex, ex.Message);
		}
	}
}
