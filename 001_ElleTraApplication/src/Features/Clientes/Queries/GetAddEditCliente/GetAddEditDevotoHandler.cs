/*
 * Loads one customer by Id and returns it mapped to AddEditClienteCommand, the same shape the
 * add/edit command accepts. Ids below 1 are rejected before any query. A missing row gives a
 * not-found failure, and any exception becomes a failure carrying its message.
 */
using AutoMapper;

using MediatR;

using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;

using ElleTra.Application.Features.Clientes.Commands.AddEditCliente;
using ElleTra.Application.Interfaces.Context;
using ElleTra.Application.Interfaces.Services;
using ElleTra.Domain.Entities;
using ElleTra.Shared.Wrapper;

namespace ElleTra.Application.Features.Clientes.Queries.GetAddEditCliente
{
    internal class GetAddEditDevotoHandler :
         RepoMapperCacheHandler,
         IRequestHandler<GetAddEditClienteQuery, IResponse<AddEditClienteCommand>>
    {
        public GetAddEditDevotoHandler(
            ICacheService cacheService,
            IMapper mapper,
            IElleTraContext repo,
            ILogger<GetAddEditDevotoHandler> logger
            ) : base(cacheService, mapper, repo, logger) { }

        public async Task<IResponse<AddEditClienteCommand>> Handle(GetAddEditClienteQuery request, CancellationToken cancellationToken)
        {
            try
            {
                // For example, Id 0 or -3 fails here with "ID inválido" and no database call.
                if (request.Id < 1)
                {
                    return await Response<AddEditClienteCommand>.FailAsync("ID inválido");
                }
                // AsNoTracking is used because the entity is only read and mapped. The includes
                // fill GrupoCliente, Municipio and Municipio's Uf so the mapper finds those
                // navigation properties populated.
                var model = await repo.Clientes.AsNoTracking()
                    .Include(x => x.GrupoCliente)
                    .Include(x => x.Municipio)
                    .ThenInclude(x => x.Uf)
                    .FirstOrDefaultAsync(x => x.Id == request.Id);

                if (model == null)
                {
                    return await Response<AddEditClienteCommand>.FailAsync($"Devoto não encontrado com ID: {request.Id}");
                }

                // The mapped command, not the entity, is returned, so changes a caller makes to it
                // do not reach the context.
                return await Response<AddEditClienteCommand>.SuccessAsync(mapper.Map<AddEditClienteCommand>(model));
            }
            catch (Exception ex)
            {

                return await Response<AddEditClienteCommand>.FailAsync(ex.Message);
            }
        }
    }
}
