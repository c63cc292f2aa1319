/*
 * Loads one installation type by Id for an edit form and maps it to TipoInstalacaoDto. An unknown
 * Id produces a failed response whose message includes the Id.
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

namespace ElleTra.Application.Features.TiposInstalacao.Queries
{
    public class TipoInstalacaoEditModelQuery : IRequest<IResponse<TipoInstalacaoDto>>
    {
        public int Id { get; set; }

        /// <summary>
        /// The Id is set through the constructor.
        /// </summary>
        public TipoInstalacaoEditModelQuery(int id)
        {
            Id = id;
        }
    }

    internal class TipoInstalacaoModelHandler : RepoMapperCacheHandler, IRequestHandler<TipoInstalacaoEditModelQuery, IResponse<TipoInstalacaoDto>>
    {
        public TipoInstalacaoModelHandler(
            ICacheService cacheService,
            IMapper mapper,
            IElleTraContext repo,
            ILogger<TipoInstalacaoModelHandler> logger) : base(cacheService, mapper, repo, logger)
        {
        }

        /// <summary>
        /// Nothing here catches exceptions, so database errors reach the caller. Records flagged
        /// Excluido are not filtered out and can still be loaded.
        /// </summary>
        public async Task<IResponse<TipoInstalacaoDto>> Handle(TipoInstalacaoEditModelQuery request, CancellationToken cancellationToken)
        {

            // The row is read without tracking because it is only mapped to a DTO and never saved
            // here.
            var resultado = await repo.TipoInstalacoes
                .AsNoTracking()
                .FirstOrDefaultAsync(x => x.Id == request.Id);

            if (resultado == null)
                return await Response<TipoInstalacaoDto>
                    .FailAsync("Nenhum Tipo de sintalação encontrado com ID: " + request.Id);

            var ret = mapper.Map<TipoInstalacaoDto>(resultado);

            return await Response<TipoInstalacaoDto>
                .SuccessAsync(ret);
        }
    }
}
