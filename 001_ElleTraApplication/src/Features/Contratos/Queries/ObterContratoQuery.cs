/*
 * Loads one contract by Id with its client, CarteiraCobranca, creator user, Consorcio and
 * installation, and returns it mapped to ContratoDto. AsNoTracking is used because the entity is
 * only read and mapped here, never saved.
 */
using MediatR;
using Microsoft.EntityFrameworkCore;
using ElleTra.Application.Interfaces.Context;
using ElleTra.Application.Interfaces.Services;
using ElleTra.Application.Models.DTOs;
using ElleTra.Domain.Entities;
using ElleTra.Shared.Wrapper;
using AutoMapper;
using Microsoft.Extensions.Logging;

namespace ElleTra.Application.Features.Contratos.Queries;

public class ObterContratoQuery : IRequest<IResponse<ContratoDto>>
{
	public int Id { get; set; }
	public ObterContratoQuery(int id)
	{
		this.Id = id;
	}
}
internal class ObterContratoHandler : RepoMapperCacheHandler, IRequestHandler<ObterContratoQuery, IResponse<ContratoDto>>
{

	public ObterContratoHandler(ICacheService cacheService, IMapper mapper, IElleTraContext repo, ILogger<ObterContratoHandler> logger) : base(cacheService, mapper, repo, logger)
	{
	}

	public async Task<IResponse<ContratoDto>> Handle(ObterContratoQuery request, CancellationToken cancellationToken)
	{
		try
		{
			Contrato? contrato = await repo.Contratos.AsNoTracking()
				.Include(x => x.Cliente)			
				.Include(x => x.CarteiraCobranca)
				.Include(x => x.CriadoPorUsuario)
				.Include(x => x.Consorcio)
				.Include(x => x.Instalacao)
				.FirstOrDefaultAsync(x => x.Id == request.Id);

			// A missing Id gives a failure naming that Id; exceptions become failures with their
			// message and are not logged.
			if (contrato == null)
			{
				return await Response<ContratoDto>.FailAsync($"Nenhum contrato com ID: {request.Id} encontrado");
			}

			return await Response<ContratoDto>.SuccessAsync(this.mapper.Map<ContratoDto>(contrato));
		}
		catch (Exception ex)
		{
			return await Response<ContratoDto>.FailAsync(ex.Message);
		}
	}
}
