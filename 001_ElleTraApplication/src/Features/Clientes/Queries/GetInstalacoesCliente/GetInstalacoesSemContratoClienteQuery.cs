/*
 * Returns those installations of one client that are not marked Excluido and have no contract
 * attached. They are loaded with the same related data as the full installation list: client with
 * municipality and Uf, installation type, generators, and the installation's own municipality and
 * Uf. The query holds only the client Id. The handler runs one no-tracking query, maps the rows to
 * InstalacaoDto and wraps any exception as a failed Response.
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
    public class InstalacoesSemContratoClienteQuery : IRequest<IResponse<List<InstalacaoDto>>>
    {
        public int ClienteId { get; set; }

        public InstalacoesSemContratoClienteQuery(int id)
        {
            ClienteId = id;
        }
    }

    internal class InstalacoesSemContratoClienteHandler : RepoMapperCacheHandler, IRequestHandler<InstalacoesSemContratoClienteQuery, IResponse<List<InstalacaoDto>>>
    {
        public InstalacoesSemContratoClienteHandler(ICacheService cacheService, IMapper mapper, IElleTraContext repo, ILogger<RepoMapperCacheHandler> logger)
            : base(cacheService, mapper, repo, logger)
        {
        }

        public async Task<IResponse<List<InstalacaoDto>>> Handle(InstalacoesSemContratoClienteQuery request, CancellationToken cancellationToken)
        {
            try
            {
                // EF Core translates !x.Contratos.Any() into the SQL query, so an installation
                // with even one contract is left out without the contracts being loaded. The
                // cancellation token is passed through, so a cancelled request ends the query with
                // an exception that the catch turns into a failed Response.
                var listaInstalacoes = await repo.Instalacoes
                    .AsNoTracking()
                    .Include(x => x.Cliente)
                    .ThenInclude(x => x.Municipio)
                    .ThenInclude(x => x.Uf)
                    .Include(x => x.TipoInstalacao)
                    .Include(x => x.Geradoras)
                    .Include(x => x.Municipio)
                    .ThenInclude(x => x.Uf)
                    .Where(x => x.ClienteId == request.ClienteId && !x.Excluido && !x.Contratos.Any())
                    .ToListAsync(cancellationToken);

                return await Response<List<InstalacaoDto>>.SuccessAsync(mapper.Map<List<InstalacaoDto>>(listaInstalacoes));
            }
            catch (Exception ex)
            {
                return await Response<List<InstalacaoDto>>.FailAsync(ex.Message);
            }
        }
    }
}
