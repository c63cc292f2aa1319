/*
 * Serves a MediatR request for a page of contracts, each loaded with its client, billing
 * portfolio, creating user, consortium and installation. The handler builds one no-tracking query
 * and applies an optional dynamic filter and then an optional dynamic ordering. It counts the
 * filtered rows, cuts a page, maps the rows to ContratoDto and wraps the result in a Response. Any
 * exception becomes a failed Response carrying the exception's message.
 */
using AutoMapper;
using FluentValidation;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using System.Linq;
using System.Linq.Dynamic.Core;
using ElleTra.Application.Interfaces.Context;
using ElleTra.Application.Interfaces.Services;
using ElleTra.Application.Models.DTOs;
using ElleTra.Application.Models;
using ElleTra.Shared.Wrapper;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using MediatR;

namespace ElleTra.Application.Features.Clientes.Queries
{
    internal class ClienteContratosPaginadosHandler : RepoMapperCacheHandler, IRequestHandler<ClienteContratosPaginadosQuery, IResponse<ListaPaginada<ContratoDto>>>
    {
        public ClienteContratosPaginadosHandler(ICacheService cacheService, IMapper mapper, IElleTraContext repo, ILogger<ClienteContratosPaginadosHandler> logger)
            : base(cacheService, mapper, repo, logger)
        {
        }

        public async Task<IResponse<ListaPaginada<ContratoDto>>> Handle(ClienteContratosPaginadosQuery request, CancellationToken cancellationToken)
        {
            try
            {
                // AsNoTracking is enough here because the entities are only read and mapped, never
                // saved back through this context.
                var query = repo.Contratos
                    .Include(x => x.Cliente)
                    .Include(x => x.CarteiraCobranca)
                    .Include(x => x.CriadoPorUsuario)
                    .Include(x => x.Consorcio)
                    .Include(x => x.Instalacao)
                    .AsNoTracking();

                var ret = new ListaPaginada<ContratoDto>();

                if (!string.IsNullOrEmpty(request.Busca))
                {
                    // System.Linq.Dynamic.Core parses Busca at runtime as a predicate over the
                    // contract entity, so a string that does not parse throws and ends in the
                    // catch below.
                    query = query.Where(request.Busca);
                }

                if (!string.IsNullOrEmpty(request.Ordenacao))
                {
                    query = query.OrderBy(request.Ordenacao);
                }

                // Counting before Skip/Take makes Total cover the whole filtered set: with 45
                // matches, Skip=40 and Take=10, Total is 45 and Itens holds 5.
                ret.Total = await query.CountAsync();

                if ((request.Skip != null) && (request.Take != null))
                {
                    query = query.Skip(request.Skip.Value).Take(request.Take.Value);
                }

                ret.Itens = mapper.Map<List<ContratoDto>>(await query.ToListAsync());

                return await Response<ListaPaginada<ContratoDto>>.SuccessAsync(ret);
            }
            catch (Exception ex)
            {
                return await Response<ListaPaginada<ContratoDto>>.FailAsync(ex.Message);
            }
        }
    }
}
