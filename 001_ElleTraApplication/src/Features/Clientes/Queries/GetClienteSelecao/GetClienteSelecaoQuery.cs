/*
 * Searches clientes not marked Excluido by a free-text term and returns a compact list of matches.
 * The handler passes the database query to the cache service under a key built from the term, then
 * maps the loaded entities to ClienteSelecaoResult. Any exception is turned into a failure
 * response carrying its message.
 */
using AutoMapper;
using MediatR;
using Microsoft.Extensions.Logging;
using Microsoft.EntityFrameworkCore;
using ElleTra.Application.Interfaces.Context;
using ElleTra.Application.Interfaces.Services;
using ElleTra.Domain.Entities;
using ElleTra.Shared.Wrapper;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace ElleTra.Application.Features.Clientes.Queries.GetClienteSelecao;

public class ClienteSelecaoResult
{
    public int Id { get; set; }
    public string? Nome { get; set; }
    public string? CpfCnpj { get; set; }
    public string? TelefoneCelular { get; set; }
    public string? TelefoneFixo { get; set; }
    public int? MunicipioId { get; set; }
    public string? MunicipioNome { get; set; }
    public string? UfSigla { get; set; }
    public int? GrupoDevotoId { get; set; }
    public string? GrupoDevotoNome { get; set; }
    public int? AssociacaoDevotoId { get; set; }
}

public class GetClienteSelecaoQuery : IRequest<IResponse<List<ClienteSelecaoResult>>>
{
    /// <summary>
    /// Serves both as the search term and as the suffix of the cache key.
    /// </summary>
    public string? Busca { get; set; }
}

internal class GetAssociadoSelecaoHandler : RepoMapperCacheHandler, IRequestHandler<GetClienteSelecaoQuery, IResponse<List<ClienteSelecaoResult>>>
{
    public GetAssociadoSelecaoHandler(ICacheService cacheService, IMapper mapper, IElleTraContext repo, ILogger<GetAssociadoSelecaoHandler> logger) 
        : base(cacheService, mapper, repo, logger) { }

    public async Task<IResponse<List<ClienteSelecaoResult>>> Handle(GetClienteSelecaoQuery request, CancellationToken cancellationToken)
    {
        // Errors from the cache service, the query or the mapping all reach the catch below.
        try
        {
            // A row matches if it is not Excluido and either its id, as text, equals Busca or its
            // name, mobile phone or CpfCnpj contains Busca. For example, Busca "12" matches id 12
            // and any CpfCnpj containing "12". The key would then be cliente-byfilter_12, and the
            // expiry is 30 minutes from now.
            var associadoSelecao = await cacheService.GetOrSetDataAsync(
                $"cliente-byfilter_{request.Busca}", () =>  repo.Clientes
                .AsNoTracking()
                .Include(x => x.Municipio)
                .ThenInclude(x => x.Uf)
                .Include(x => x.GrupoCliente)
                .Where(x => !x.Excluido && (x.Id.ToString() == request.Busca || x.Nome.Contains(request.Busca) || x.TelefoneCelular.Contains(request.Busca) || x.CpfCnpj.Contains(request.Busca)))
                .ToListAsync(), DateTimeOffset.Now.AddMinutes(30));

            return await Response<List<ClienteSelecaoResult>>
                .SuccessAsync(mapper.Map<List<ClienteSelecaoResult>>(associadoSelecao));
        }
        catch (Exception e)
        {
            // Only the exception message is returned; the exception itself is not rethrown.
            return await Response<List<ClienteSelecaoResult>>.FailAsync(e.Message);
        }
    }
}
