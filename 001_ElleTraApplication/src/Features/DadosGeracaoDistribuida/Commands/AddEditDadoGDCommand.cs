/*
 * Saves distributed-generation data rows, keyed by installation number, year, month and modality,
 * either one row at a time or as a batch. The single-row handler updates a matching row unless it
 * came from a GD file import, and inserts otherwise. The batch handler first collapses duplicate
 * keys in its input and keeps the row with the highest Compensacao. For each remaining row it
 * skips GD-imported matches and matches whose Compensacao is already equal or higher, updates the
 * rest, and inserts new rows marked as GD-imported. Each handler writes its changes with a single
 * SaveChangesAsync call.
 */
using AutoMapper;
using MediatR;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using ElleTra.Application.Interfaces.Context;
using ElleTra.Application.Interfaces.Services;
using ElleTra.Application.Models.DTOs;
using ElleTra.Domain.Entities;
using ElleTra.Domain.Enums;
using ElleTra.Shared.Wrapper;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace ElleTra.Application.Features.DadosGeracaoDistribuida.Commands
{
	public class AddEditDadoGDCommand : IRequest<IResponse<int>>
	{
		public DadoGeracaoDistribuidaDto Dado { get; set; }
	}
	internal class AddEditDadoGDHandler : RepoMapperCacheHandler, IRequestHandler<AddEditDadoGDCommand, IResponse<int>>
	{
		public AddEditDadoGDHandler(ICacheService cacheService, IMapper mapper, IElleTraContext repo, ILogger<AddEditDadoGDHandler> logger) : base(cacheService, mapper, repo, logger)
		{
		}
		public async Task<IResponse<int>> Handle(AddEditDadoGDCommand request, CancellationToken cancellationToken)
		{
			try
			{
				// The key is installation + year + month + modality; a row imported from a GD
				// file is matched here and refused.
				DadoGeracaoDistribuida dadoExistente = await repo.DadosGeracaoDistribuida.FirstOrDefaultAsync(x => x.Instalacao == request.Dado.Instalacao && x.PeriodoAno == request.Dado.PeriodoAno && x.PeriodoMes == request.Dado.PeriodoMes && x.Modalidade == request.Dado.Modalidade);
				if (dadoExistente != null)
				{
					// Either GD import mode blocks the edit; any other mode lets the incoming DTO
					// overwrite the stored row.
					if(dadoExistente.Modo != ModoDadoGeracao.ImportadoAqruivoGD && dadoExistente.Modo != ModoDadoGeracao.ImportadoAqruivoGD27Col)
					{
						mapper.Map(request.Dado, dadoExistente);
					}
					else
					{
						return await Response<int>.FailAsync("Dado já importado por arquivo GD");
					}
				}
				else
				{
					// A new row keeps whatever Modo the DTO maps to; unlike the batch import, no
					// mode is forced here.
					dadoExistente = mapper.Map<DadoGeracaoDistribuida>(request.Dado);
					await repo.DadosGeracaoDistribuida.AddAsync(dadoExistente);
				}
					
				await repo.SaveChangesAsync();

				return await Response<int>.SuccessAsync(dadoExistente.Id);

			}
			catch (Exception e)
			{
				logger.LogError(e, e.Message);
				return await Response<int>.FailAsync(e.Message);
			}
		}
	}

	public class ImportarGDCemigCommand : IRequest<IResponse<int>>
	{
		public List<DadoGeracaoDistribuidaDto> Dados { get; set; }
	}

	internal class ImportarGDCemigHandler : RepoMapperCacheHandler, IRequestHandler<ImportarGDCemigCommand, IResponse<int>>
	{
		public ImportarGDCemigHandler(ICacheService cacheService, IMapper mapper, IElleTraContext repo, ILogger<ImportarGDCemigHandler> logger) : base(cacheService, mapper, repo, logger)
		{
		}

		public async Task<IResponse<int>> Handle(ImportarGDCemigCommand request, CancellationToken cancellationToken)
		{
			try
			{
				List<string> importados = [];
				// Installations for all distinct numbers are loaded in one query, so each row
				// resolves its receiving installation Id from memory.
				List<string> numeros = request.Dados.Select(x => x.Instalacao).Distinct().ToList();
				List<Instalacao> instalacoes = await repo.Instalacoes.Where(x => numeros.Contains(x.NumeroInstalacao)).ToListAsync();				

				// Agrupar e manter o maior registro por Instalação + Ano + Mês + Modalidade
				request.Dados = request.Dados
					.GroupBy(x => new { x.Instalacao, x.PeriodoAno, x.PeriodoMes, x.Modalidade })
					.Select(g => g.OrderByDescending(d => d.Compensacao).First())
					.ToList();

				// One database lookup per row, by the same key as the grouping.
				foreach (var item in request.Dados)
				{
					DadoGeracaoDistribuida dado = mapper.Map<DadoGeracaoDistribuida>(item);

					// Each lookup queries the database, so it sees only saved rows; duplicate keys
					// within this batch were already removed by the grouping.
					var t = await repo.DadosGeracaoDistribuida
					.FirstOrDefaultAsync(x => x.Instalacao == dado.Instalacao && x.PeriodoAno == dado.PeriodoAno && x.PeriodoMes == dado.PeriodoMes && x.Modalidade == dado.Modalidade);

					bool atualizado = false;

					if (t != null)
					{
						// Se o existente for GD, não pode atualizar
						if (t.Modo == ModoDadoGeracao.ImportadoAqruivoGD || t.Modo == ModoDadoGeracao.ImportadoAqruivoGD27Col)
							continue;
						                      

						// O existente não é menor → não atualiza
						if (t.Compensacao >= item.Compensacao)
							continue;						

						// Atualizar existente
						mapper.Map(item, t);
						// An installation number missing from the preloaded list leaves the
						// receiving installation Id null; the insert path below does the same.
						t.InstalacaoRecedoraId = instalacoes.FirstOrDefault(x => x.NumeroInstalacao == item.Instalacao)?.Id;

						atualizado = true;
					}
					else
					{
						// Novo registro
						dado.Modo = ModoDadoGeracao.ImportadoAqruivoGD;
						dado.InstalacaoRecedoraId = instalacoes.FirstOrDefault(x => x.NumeroInstalacao == item.Instalacao)?.Id;
						await repo.DadosGeracaoDistribuida.AddAsync(dado);
					}					

					// The label is Atualizado or Novo followed directly by month/year and the
					// installation number, e.g. Novo3/<year>-<installation>. Skipped rows add no
					// label, so the count covers only inserts and updates.
					importados.Add($"{(atualizado ? "Atualizado" : "Novo")}{dado.PeriodoMes}/{dado.PeriodoAno}-{dado.Instalacao}");
				}				

				// Nothing is written before this single save, so an exception inside the loop
				// returns a failure before any row of the batch is saved.
				await repo.SaveChangesAsync();

				// The data is the count of inserted and updated rows, and the labels are passed
				// alongside it.
				return await Response<int>.SuccessAsync(importados.Count, importados);
			}
			catch (Exception e)
			{
				logger.LogError(e, "Erro ao importar dados de geração distribuída");
				return await Response<int>.FailAsync(e.Message);
			}
		}
	}

}
