/*
 * Returns all installations of one client that are not marked Excluido. Each comes with the client
 * and its municipality and Uf, the installation type, its generators, and the installation's own
 * municipality and Uf. InstalacoesClienteQuery holds only the client Id passed to its constructor.
 * The handler runs one no-tracking query and maps the rows to InstalacaoDto.
 */
using MediatR;
using ElleTra.Application.Models.DTOs;
using ElleTra.Application.Models;
using ElleTra.Shared.Wrapper;
using System;
using System.Collections.Generic;
using AutoMapper;
using Microsoft.Extensions.Logging;
using ElleTra.Application.Interfaces.Context;
using ElleTra.Application.Interfaces.Services;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;
using System.Linq;

namespace ElleTra.Application.Features.Clientes.Queries.GetInstalacoesCliente
{
    public class InstalacoesClienteQuery : IRequest<IResponse<List<InstalacaoDto>>>
    {
        public int ClienteId { get; set; }

        public InstalacoesClienteQuery(int id)
        {
            ClienteId = id;
        }
    }

    internal class InstalacoesClienteHandler : RepoMapperCacheHandler, IRequestHandler<InstalacoesClienteQuery, IResponse<List<InstalacaoDto>>>
    {
        public InstalacoesClienteHandler(ICacheService cacheService, IMapper mapper, IElleTraContext repo, ILogger<InstalacoesClienteHandler> logger)
            : base(cacheService, mapper, repo, logger)
        {
        }

        public async Task<IResponse<List<InstalacaoDto>>> Handle(InstalacoesClienteQuery request, CancellationToken cancellationToken)
        {
            // An unknown ClienteId yields an empty list inside a successful Response. This handler
            // has no try/catch, so database exceptions reach the caller instead of becoming a
            // failed Response.
            var query = repo.Instalacoes
                    .AsNoTracking()
                    .Include(x => x.Cliente)
                    .ThenInclude(x => x.Municipio)
                    .ThenInclude(x => x.Uf)
                    .Include(x => x.TipoInstalacao)
                    .Include(x => x.Geradoras)
                    .Include(x => x.Municipio)
                    .ThenInclude(x => x.Uf)
                    .Where(x => x.ClienteId == request.ClienteId && !x.Excluido);

            var instalacoes = await query.ToListAsync();
     
            return await Response<List<InstalacaoDto>>.SuccessAsync(mapper.Map<List<InstalacaoDto>>(instalacoes));
        }
    }
}
