/*
 * Answers an ObterInstalacaoQuery by reading one Instalacao by Id without change tracking,
 * together with its Geradoras (each with its Geradora), Consumidoras, Municipio with its Uf, and
 * TipoInstalacao, then mapping it to InstalacaoDto inside a success response.
 */
using MediatR;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using ElleTra.Application.Interfaces.Context;
using ElleTra.Application.Interfaces.Services;
using ElleTra.Application.Models.DTOs;
using ElleTra.Shared.Wrapper;


namespace ElleTra.Application.Features.Instalacoes.Queries;

internal class ObterInstalacaoHandler : RepoMapperCacheHandler, IRequestHandler<ObterInstalacaoQuery, IResponse<InstalacaoDto>>
{
    public ObterInstalacaoHandler(ICacheService cacheService, AutoMapper.IMapper mapper, IElleTraContext repo, 
        ILogger<ObterInstalacaoHandler> logger) : base(cacheService, mapper, repo, logger) {}

    public async Task<IResponse<InstalacaoDto>> Handle(ObterInstalacaoQuery request, CancellationToken cancellationToken)
    {
        // FirstOrDefaultAsync yields null when no row has the requested Id.
        var instalacao = await repo.Instalacoes
            .AsNoTracking()
            .Include(x => x.Geradoras)
            .ThenInclude(x => x.Geradora)
            .Include(x => x.Consumidoras)
            .Include(x => x.Municipio)
            .ThenInclude(x => x.Uf)
            .Include(x => x.TipoInstalacao).FirstOrDefaultAsync(x => x.Id == request.Id);

        // No not-found check is made, so an unknown Id still passes through Map and SuccessAsync.
        return await Response<InstalacaoDto>.SuccessAsync(mapper.Map<InstalacaoDto>(instalacao));
    }
}
