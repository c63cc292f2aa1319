/*
 * Fetches one cliente by id through MediatR and returns it as a ClienteDto inside a response
 * wrapper. The handler reads the context without tracking and loads Municipio with its Uf, plus
 * GrupoCliente, before mapping. An id with no matching row yields a failure response instead of an
 * exception.
 */
using AutoMapper;
using MediatR;
using Microsoft.EntityFrameworkCore;
using ElleTra.Application.Interfaces.Context;
using ElleTra.Application.Interfaces.Services;
using ElleTra.Application.Models.DTOs;
using ElleTra.Domain.Entities;
using ElleTra.Shared.Wrapper;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace ElleTra.Application.Features.Clientes.Queries.GetCliente;

public class GetClienteQuery : IRequest<IResponse<ClienteDto>>
{
    public int ClienteId { get; init; }

    public GetClienteQuery(int id)
    {
        ClienteId = id;
    }
}

internal class GetClienteHandler : RepoMapperCacheHandler, IRequestHandler<GetClienteQuery, IResponse<ClienteDto>>
{
    public GetClienteHandler(ICacheService cacheService, IMapper mapper, IElleTraContext repo,
        Microsoft.Extensions.Logging.ILogger<GetClienteHandler> logger)
        : base(cacheService, mapper, repo, logger)
    {
    }

    public async Task<IResponse<ClienteDto>> Handle(GetClienteQuery request, CancellationToken cancellationToken)
    {
        // FirstOrDefaultAsync yields null when no row has this id, which the check below turns
        // into a failure.
        var cliente = await repo.Clientes
        .AsNoTracking()
        .Include(x => x.Municipio)
        .ThenInclude(x => x.Uf)
        .Include(x => x.GrupoCliente)
        .FirstOrDefaultAsync(x => x.Id == request.ClienteId);
            
        if (cliente is null)
        {
            // For example, id 42 with no row gives the message "Cliente com ID: 42 não
            // encontrado".
            return await Response<ClienteDto>.FailAsync($"Cliente com ID: {request.ClienteId} não encontrado");
        }

        return await Response<ClienteDto>.SuccessAsync(mapper.Map<ClienteDto>(cliente));
    }
}
