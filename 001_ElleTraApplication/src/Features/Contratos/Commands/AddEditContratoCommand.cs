/*
 * Creates or updates a contract from a DTO and returns the saved contract's Id. The handler
 * rejects a null model, then runs the FluentValidation validator and returns every error message
 * when validation fails. An Id below 1 selects the insert path: the DTO is mapped to a new entity,
 * set to Ativo and stamped with the current user's Id. Any other Id loads the stored row and lets
 * AutoMapper overwrite it in place. Any exception becomes a failed response carrying its message.
 */
using AutoMapper;
using FluentValidation;
using MediatR;
using Microsoft.EntityFrameworkCore;
using ElleTra.Application.Interfaces.Context;
using ElleTra.Application.Interfaces.Services;
using ElleTra.Application.Models.DTOs;
using ElleTra.Domain.Entities;
using ElleTra.Domain.Enums;
using ElleTra.Shared.Wrapper;
using Microsoft.Extensions.Logging;

namespace ElleTra.Application.Features.Contratos.Commands;

public class AddEditContratoCommand : IRequest<IResponse<int>>
{
	public ContratoDto? Model { get; set; }
}

internal class AddEditContratoHandler : RepoMapperCacheHandler, IRequestHandler<AddEditContratoCommand, IResponse<int>>
{
	private IValidator<ContratoDto> validator;
	private ICurrentUserService currentUserService;

	public AddEditContratoHandler(ICacheService cacheService, IMapper mapper, IElleTraContext repo, IValidator<ContratoDto> validator,
		 ICurrentUserService currentUserService, ILogger<AddEditContratoHandler> logger) : base(cacheService, mapper, repo, logger)
	{
		this.validator = validator;
		this.currentUserService = currentUserService;
	}

	public async Task<IResponse<int>> Handle(AddEditContratoCommand request, CancellationToken cancellationToken)
	{
		try
		{
			ContratoDto? model = request.Model;

			if (model == null)
			{
				return await Response<int>.FailAsync("Modelo nulo");
			}

			var result = await validator.ValidateAsync(model);
			if (!result.IsValid)
			{
				return await Response<int>.FailAsync(result.Errors.Select(x => x.ErrorMessage).ToList());
			}

			Contrato entity;


			// Zero and negative Ids both mean a new contract, e.g. Id 0 inserts, while Id 5
			// updates row 5 or fails if it is absent.
			if (model.Id < 1)
			{
				entity = this.mapper.Map<Contrato>(model);
				// Status is set after mapping, so on creation the DTO cannot choose it; the edit
				// path leaves it to the mapping.
				entity.Status = EstadoContrato.Ativo;
				entity.CriadoPorUsuarioId = await currentUserService.GetUserIdAsync();
				await repo.Contratos.AddAsync(entity);
			}
			else
			{
				entity = await repo.Contratos.FirstOrDefaultAsync(x => x.Id == request.Model.Id);
				if (entity is null)
				{
					return await Response<int>.FailAsync($"Contrato com ID: {request.Model.Id} não encontrado");
				}
				this.mapper.Map(request.Model, entity);
			}

			await repo.SaveChangesAsync(cancellationToken);
			// Id is read only after SaveChangesAsync, so a newly added contract returns its saved
			// key.
			return await Response<int>.SuccessAsync(entity.Id);
		}
		catch (Exception ex)
		{
			return await Response<int>.FailAsync(ex.Message);
		}
	}
}
