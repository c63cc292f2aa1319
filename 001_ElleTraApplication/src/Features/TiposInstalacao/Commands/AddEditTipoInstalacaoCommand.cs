/*
 * Creates or updates an installation type from a DTO. It first rejects a description already used
 * by another record, then either maps the DTO into a new entity or copies it onto the stored one,
 * and saves both cases with one SaveChangesAsync.
 */
using AutoMapper;
using MediatR;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using ElleTra.Application.Interfaces.Context;
using ElleTra.Application.Interfaces.Services;
using ElleTra.Application.Models.DTOs;
using ElleTra.Domain.Entities;
using ElleTra.Shared.Wrapper;

namespace ElleTra.Application.Features.TiposInstalacao.Commands
{
    public class AddEditTipoInstalacaoCommand : IRequest<IResponse>
    {
        public TipoInstalacaoDto Model { get; set; }
    }

    internal class AddEditTipoInstalacaoHandler : RepoMapperCacheHandler, IRequestHandler<AddEditTipoInstalacaoCommand, IResponse>
    {
        public AddEditTipoInstalacaoHandler(
            ICacheService cacheService,
            IMapper mapper,
            IElleTraContext repo,
            ILogger<AddEditTipoInstalacaoHandler> logger) : base(cacheService, mapper, repo, logger)
        {
        }

        /// <summary>
        /// Exceptions, including database errors on save, become a failed response that carries the
        /// exception message.
        /// </summary>
        public async Task<IResponse> Handle(AddEditTipoInstalacaoCommand request, CancellationToken cancellationToken)
        {
            try
            {
                if (request.Model == null)
                {
                    return await Response
                        .FailAsync("request.Model null");
                }

                // Excluding the model's own Id lets an edit keep its current description. With Id
                // 0, every existing record is compared.
                var jaExiste = await repo.TipoInstalacoes
                    .AnyAsync(x => x.Descricao == request.Model.Descricao && x.Id != request.Model.Id, cancellationToken);

                if (jaExiste)
                {
                    return await Response
                        .FailAsync("Já existe um tipo de instalação cadastrado o essa descrição.");
                }

                TipoInstalacao Tipo;
                // An Id of 0 means a new record; any other value edits the row with that Id.
                if (request.Model.Id == 0)
                {
                    Tipo = mapper.Map<TipoInstalacao>(request.Model);

                    await repo.TipoInstalacoes.AddAsync(Tipo, cancellationToken);

                }
                else
                {
                    // The row is loaded tracked, so the values mapped onto it are written by the
                    // save below.
                    Tipo = await repo.TipoInstalacoes
                    .FirstOrDefaultAsync(x => x.Id == request.Model.Id, cancellationToken);
                    mapper.Map(request.Model, Tipo);

                }

                await repo.SaveChangesAsync();
                return await Response.SuccessAsync();
            }
            catch (Exception e)
            {
                return await Response.FailAsync(e.Message);
            }
        }
    }
}
