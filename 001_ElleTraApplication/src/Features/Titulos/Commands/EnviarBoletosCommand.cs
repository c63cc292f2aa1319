/*
 * Request to send a set of titles to the bank, identified by TitulosIds and answered with their
 * TituloDto forms. The handler takes the bank API service through its primary constructor and
 * keeps it in _sicoobService, next to the shared repository, mapper, cache and logger.
 */
using AutoMapper;
using MediatR;
using Microsoft.Extensions.Logging;
using ElleTra.Application.Interfaces.Context;
using ElleTra.Application.Interfaces.Services;
using ElleTra.Application.Models.DTOs;
using ElleTra.Domain.Entities;
using ElleTra.Shared.Wrapper;
using Microsoft.EntityFrameworkCore;
using ElleTra.Domain.Enums;

namespace ElleTra.Application.Features.Titulos.Commands;
public class EnviarBoletosCommand : IRequest<IResponse<List<TituloDto>>>
{
    public Int32[] TitulosIds { get; set; }
}

internal partial class EnviarBoletosHandler(ICacheService cacheService,
                            IMapper mapper,
                            IElleTraContext repo,
                            IBancoApiService sicoobService,
                            ILogger<EnviarBoletosHandler> logger) : RepoMapperCacheHandler(cacheService, mapper, repo, logger),
        IRequestHandler<EnviarBoletosCommand, IResponse<List<TituloDto>>>
{
    private readonly IBancoApiService _sicoobService = sicoobService;
}
