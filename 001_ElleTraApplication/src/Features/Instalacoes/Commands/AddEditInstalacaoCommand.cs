/*
 * Creates or updates an instalação from a DTO and returns its Id wrapped in an IResponse. The CEP
 * is normalised first, then the DTO is validated, and then the installation number is checked for
 * uniqueness. The Id decides between inserting a newly mapped entity and loading the stored one to
 * map the DTO onto it. A single SaveChangesAsync persists either path.
 */
using AutoMapper;
using FluentValidation;
using Microsoft.EntityFrameworkCore;
using MediatR;
using Microsoft.Extensions.Logging;
using ElleTra.Application.Interfaces.Context;
using ElleTra.Application.Interfaces.Services;
using ElleTra.Application.Models;
using ElleTra.Application.Models.DTOs;
using ElleTra.Domain.Entities;
using ElleTra.Shared.Wrapper;

namespace ElleTra.Application.Features.Instalacoes.Commands
{
    public class AddEditInstalacaoCommand : IRequest<IResponse<int>>
    {
        public InstalacaoDto? InstalacaoDto { get; set; }
    }
    internal class AddEditInstalacaoHandler : RepoMapperCacheHandler, IRequestHandler<AddEditInstalacaoCommand, IResponse<int>>
    {
        private readonly IValidator<InstalacaoDto> validator;
        public AddEditInstalacaoHandler(ICacheService cacheService, IMapper mapper, IElleTraContext repo, IValidator<InstalacaoDto> validator, ILogger<AddEditInstalacaoHandler> logger) : base(cacheService, mapper, repo, logger)
        {
            this.validator = validator;
        }

        public async Task<IResponse<int>> Handle(AddEditInstalacaoCommand request, CancellationToken cancellationToken)
        {
            if (request.InstalacaoDto.EndCep == string.Empty)                       //Garantir que irá atualizar com null no BD
                request.InstalacaoDto.EndCep = null;

            // Sanitização básica
            if (!string.IsNullOrEmpty(request.InstalacaoDto.EndCep))
                request.InstalacaoDto.EndCep = Utilidades.SoNumeros(request.InstalacaoDto.EndCep);

            // Validation runs after the CEP is cleaned, so the validator sees only digits or null.
            // It fails with all validator messages together.
            var validationResult = await validator.ValidateAsync(request.InstalacaoDto);
            if (!validationResult.IsValid)
                return await Response<int>.FailAsync(validationResult.Errors.Select(x => x.ErrorMessage).ToList());

            // Checar duplicidade
            var exists = await repo.Instalacoes
                .AnyAsync(x => x.NumeroInstalacao == request.InstalacaoDto.NumeroInstalacao && x.Id != request.InstalacaoDto.Id);

            if (exists)
                return await Response<int>.FailAsync($"Já existe uma instalação com o número {request.InstalacaoDto.NumeroInstalacao}.");

            Instalacao? entity;
            // Any Id below 1, such as 0 or -5, is treated as an insert.
            if (request.InstalacaoDto.Id < 1)
            {
                entity = mapper.Map<Domain.Entities.Instalacao>(request.InstalacaoDto);
                await repo.Instalacoes.AddAsync(entity);
            }
            else
            {
                // The entity is loaded tracked, so mapping the DTO onto it is what
                // SaveChangesAsync writes as an update.
                entity = await repo.Instalacoes.FirstOrDefaultAsync(x => x.Id == request.InstalacaoDto.Id);
                if (entity == null)
                    return await Response<int>.FailAsync($"Instalação com ID: {request.InstalacaoDto.Id} não encontrada.");
                mapper.Map(request.InstalacaoDto, entity);
            }
            try
            {
                await repo.SaveChangesAsync(cancellationToken);
                // The Id is read after saving, so an insert returns the key the database assigned.
                return await Response<int>.SuccessAsync(entity.Id);
            }
            catch (Exception ex)
            {
                // Only save failures are caught here and turned into a failed response with the
                // exception message. The earlier queries are not covered by this catch.
                return await Response<int>.FailAsync(ex.Message);
            }
        }
    }
}
