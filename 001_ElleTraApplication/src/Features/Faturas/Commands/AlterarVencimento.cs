/*
 * Changes the due date of a stored title. It loads the title with its collection wallet, picks the
 * bank API service for that wallet's collection type, and asks the bank to change the slip's due
 * date. Only after the bank accepts does it write the new date locally. Every outcome, including
 * an exception, comes back as a Response instead of being thrown.
 */
using AutoMapper;
using MediatR;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using ElleTra.Application.Interfaces.Context;
using ElleTra.Application.Interfaces.Factories;
using ElleTra.Application.Interfaces.Services;
using ElleTra.Domain.Entities;
using ElleTra.Shared.Constants.Permission;
using ElleTra.Shared.Wrapper;

namespace ElleTra.Application.Features.Faturas.Commands;

public class AlterarVencimentoCommand : IRequest<IResponse>
{
    public int TituloId { get; set; }
    
    public DateOnly Vencimento { get; set; }

    public AlterarVencimentoCommand(int tituloId, DateOnly vencimento)
    {
        TituloId = tituloId;
        Vencimento = vencimento;
    }
}

internal class AlterarVencimentoHandler 
	: RepoMapperCacheHandler, IRequestHandler<AlterarVencimentoCommand, IResponse>
{
	private readonly IBancoApiFactory bancoApiFactory;

	public AlterarVencimentoHandler(ICacheService cacheService,
		IMapper mapper, IElleTraContext repo, ILogger<RepoMapperCacheHandler> logger, IBancoApiFactory bancoApiFactory)
		: base(cacheService, mapper, repo, logger)
	{
		this.bancoApiFactory = bancoApiFactory;
	}

	public async Task<IResponse> Handle(AlterarVencimentoCommand request, CancellationToken cancellationToken)
	{
		try
		{
			var titulo = await repo.Titulos
                .Include(x=>x.CarteiraCobranca)
				.FirstOrDefaultAsync(x => x.Id == request.TituloId);

			if (titulo == null)
			{
				return await Task.FromResult(new Response()
				{
					Succeeded = false,
					Messages = new List<string>()
					{
						$"Título não encontrado"
					}
				});
			}

			// The bank service is chosen by the wallet's TipoCobranca; a null result means there
			// is no service for that type.
			var bancoService = bancoApiFactory.GetBancoApiService(titulo.CarteiraCobranca.TipoCobranca);
            if (bancoService == null)
            {
                return await Task.FromResult(new Response()
                {
                    Succeeded = false,
                    Messages = new List<string>()
                    {
                        $"Banco não encontrado"
                    }
                });
            }

            // The bank is called before any local change, so a refused request leaves the stored
            // title untouched, and the bank's own messages are passed back to the caller.
            var resp = await bancoService.AlterarVencimentoBoleto(titulo, request.Vencimento, titulo.CarteiraCobrancaId);

            if (!resp.Succeeded)
            {
				return await Task.FromResult(new Response()
				{
					Succeeded = false,
					Messages = resp.Messages
				});
			}

			titulo.DataVencimento = request.Vencimento;
			// DataUltimaAlteracao takes the server's local time from DateTime.Now.
			titulo.DataUltimaAlteracao = DateTime.Now;
			await repo.SaveChangesAsync();

			return await Task.FromResult(new Response()
			{
				Succeeded = true,
				Messages = new List<string>()
				{
					$"Vencimento alterado com sucesso"
				}
			});
		}
		catch (Exception ex)
		{
			// The failure response carries both the exception message and its stack trace.
			return await Task.FromResult(new Response()
			{
				Succeeded = false,
				Messages = new List<string>(){ ex.Message, ex.StackTrace }
			});
		}
	}
}
