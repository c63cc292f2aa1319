/*
 * Looks up one client by Id together with its municipality, that municipality's Uf and its client
 * group, and returns it mapped to ClienteDto. ObterClienteQuery carries only the Id. The handler
 * reads without tracking and fails with a not-found message when no row matches. Any exception
 * becomes a failed Response with the exception's message.
 */
using AutoMapper;
using FluentValidation;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using ElleTra.Application.Interfaces.Context;
using ElleTra.Application.Interfaces.Services;
using ElleTra.Application.Models.DTOs;
using ElleTra.Shared.Wrapper;
using System;
using System.Threading;
using System.Threading.Tasks;
using MediatR;

namespace ElleTra.Application.Features.Clientes.Queries
{
    public record ObterClienteQuery(int Id) : IRequest<IResponse<ClienteDto>>;

    internal class ObterClienteHandler : RepoMapperCacheHandler, IRequestHandler<ObterClienteQuery, IResponse<ClienteDto>>
    {
        public ObterClienteHandler(ICacheService cacheService, IMapper mapper, IElleTraContext repo, ILogger<ObterClienteHandler> logger)
            : base(cacheService, mapper, repo, logger)
        {
        }

        public async Task<IResponse<ClienteDto>> Handle(ObterClienteQuery request, CancellationToken cancellationToken)
        {
            try
            {
                var principal = await repo.Clientes
                    .Include(x => x.Municipio)
                    .ThenInclude(x => x.Uf)
                    .Include(x => x.GrupoCliente)
                    .AsNoTracking()
                    .FirstOrDefaultAsync(x => x.Id == request.Id);

                // A missing Id is reported as a failed Response rather than thrown, so callers get
                // the same wrapper for a missing row as for a database error.
                if (principal == null)
                {
                    return await Response<ClienteDto>.FailAsync($"Cliente com ID:{request.Id} não encontrado");
                }

                return await Response<ClienteDto>.SuccessAsync(mapper.Map<ClienteDto>(principal));
            }
            catch (Exception ex)
            {
                return await Response<ClienteDto>.FailAsync(ex.Message);
            }
        }
    }
}
