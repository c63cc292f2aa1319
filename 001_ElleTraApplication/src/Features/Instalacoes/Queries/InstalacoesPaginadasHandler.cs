/*
 * Returns a page of non-deleted installations, with type and client loaded, as InstalacaoDto items
 * in a success response. One EF Core query is filtered and ordered by dynamic LINQ strings from
 * the request, counted, optionally paged, then joined to each installation's latest generation
 * balance before mapping.
 */
using AutoMapper;
using MediatR;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using System.Text.Json;
using ElleTra.Application.Interfaces.Context;
using ElleTra.Application.Interfaces.Services;
using ElleTra.Application.Models;
using ElleTra.Application.Models.DTOs;
using ElleTra.Shared.Wrapper;
using System.Linq;
using System.Linq.Dynamic.Core;

namespace ElleTra.Application.Features.Instalacoes.Queries;
internal class InstalacoesPaginadasHandler
    : RepoMapperCacheHandler, IRequestHandler<InstalacoesPaginadasQuery, IResponse<ListaPaginada<InstalacaoDto>>>
{
	public InstalacoesPaginadasHandler(ICacheService cacheService, IMapper mapper, IElleTraContext repo, ILogger<InstalacoesPaginadasHandler> logger)
		: base(cacheService, mapper, repo, logger) { }
   
	public async Task<IResponse<ListaPaginada<InstalacaoDto>>> Handle(InstalacoesPaginadasQuery request, CancellationToken cancellationToken)
	{
		logger.LogInformation($"InstalacoesPaginadasQueryrequest: {JsonSerializer.Serialize(request)}");
		var query = repo.Instalacoes
			.Include(x => x.TipoInstalacao)
            .Include(x => x.Cliente)
			.AsNoTracking()
			.Where(x => !x.Excluido);
		var listaPaginada = new ListaPaginada<InstalacaoDto>();

		// Busca is parsed by System.Linq.Dynamic.Core as a predicate string.
		if (!string.IsNullOrEmpty(request.Busca))
		{
			query = query.Where(request.Busca);
		}
		if (!string.IsNullOrEmpty(request.Ordenacao))
		{
			query = query.OrderBy(request.Ordenacao);
		}
		// Counted before paging, so Total covers every matching row.
		listaPaginada.Total = await query.CountAsync();
		
		
		// Paged only when both Skip and Take are set; otherwise all matching rows are returned.
		if (request.Skip is not null && request.Take is not null)
			query = query.Skip((int)request.Skip).Take((int)request.Take);

		// The subquery takes the DadosGeracaoDistribuida row with a matching NumeroInstalacao and
		// the latest Periodo; dado is null if there is none.
		var instalacoesList = await query.Select(x => new { i = x, dado = repo.DadosGeracaoDistribuida.Where(d => d.Instalacao == x.NumeroInstalacao).OrderByDescending(d => d.Periodo).Select(d => new { d.SaldoAtual, d.Periodo }).FirstOrDefault() }).ToListAsync();

		var listaItensMapeada = new List<InstalacaoDto>();
		
		foreach(var item in instalacoesList)
		{
			var instDto = mapper.Map<InstalacaoDto>(item.i);
			instDto.SaldoAtual = item.dado?.SaldoAtual;
            // Month is unpadded: month 3 gives "3/" plus the year.
            instDto.PeridoSaldo = item.dado == null ? null : $"{item.dado?.Periodo.Month}/{item.dado?.Periodo.Year}";

            listaItensMapeada.Add(instDto);
		}
		listaPaginada.Itens = listaItensMapeada;

		return await Response<ListaPaginada<InstalacaoDto>>.SuccessAsync(listaPaginada);
	}
}
