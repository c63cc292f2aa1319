/*
 * Gathers the ids of titles that are open, not yet printed and not imported from the bank, then
 * hands them to ImprimirTitulosQuery and passes its response back. Configs are requested through
 * the mediator before the title query, and the configs response is not inspected. The filtering
 * runs in the database, and only the ids are read from the query.
 */
using AutoMapper;
using FluentValidation;
using MediatR;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using ElleTra.Application.Features.Configs.Queries;
using ElleTra.Application.Features.Titulos.Queries;
using ElleTra.Application.Interfaces.Context;
using ElleTra.Application.Interfaces.Services;
using ElleTra.Application.Models.DTOs;
using ElleTra.Domain.Entities;
using ElleTra.Domain.Enums;
using ElleTra.Shared.Wrapper;

namespace ElleTra.Application.Features.Faturas.Queries
{
    public class ImprimirTitulosNaoImpressosQuery : IRequest<IResponse<List<TituloImpressaoDto>>>
    {
    }

    internal class ImprimirTitulosNaoImpressosHandler : RepoMapperCacheHandler, IRequestHandler<ImprimirTitulosNaoImpressosQuery, IResponse<List<TituloImpressaoDto>>>
    {
        private readonly ISender sender;

        public ImprimirTitulosNaoImpressosHandler(ICacheService cacheService, IMapper mapper, IElleTraContext repo, ISender sender, ILogger<ImprimirTitulosNaoImpressosHandler> logger) : base(cacheService, mapper, repo, logger)
        {
            this.sender = sender;
        }

        /// <summary>
        /// The query is built lazily and runs when the collection expression enumerates the Select.
        /// If nothing matches, an empty Ids list is still sent rather than returning early. Titles
        /// marked Importado by BoletosPagadorQuery never enter this batch.
        /// </summary>
        public async Task<IResponse<List<TituloImpressaoDto>>> Handle(ImprimirTitulosNaoImpressosQuery request, CancellationToken cancellationToken)
        {
            // Any exception, including one from the configs or title query, becomes a failure
            // response carrying its message and is not logged.
            try
            {
                // Consultando os dados gerais.
                await sender.Send(new ObterConfigsQuery());

                // Consulta os títulos
                var query = repo.Titulos.AsNoTracking()
                                .Include(x => x.CarteiraCobranca)
                                .Include(x => x.Cliente)
                                    .ThenInclude(x => x.Municipio)
                                    .ThenInclude(x => x.Uf)
                                .Include(x => x.Contrato)
                                    .ThenInclude(x => x.Instalacao)
                                    .ThenInclude(x => x.TipoInstalacao)
                                .Include(x => x.Contrato)
                                    .ThenInclude(x => x.Instalacao)
                                    .ThenInclude(x => x.Municipio)
                                    .ThenInclude(x => x.Uf)
                                .Where(x => !x.Impresso && !x.Importado && x.Estado == EstadoTitulo.EmAberto);

                // Consultando os títulos
                var rtitulo = await sender.Send(new ImprimirTitulosQuery()
                {
                    Ids = [.. query.Select(x => x.Id)]
                });

                // Only the failure messages are forwarded; on success the print data comes
                // straight from ImprimirTitulosQuery.
                if (!rtitulo.Succeeded)
                    return await Response<List<TituloImpressaoDto>>.FailAsync(rtitulo.Messages);

                return await Response<List<TituloImpressaoDto>>.SuccessAsync(rtitulo.Data);
            }
            catch (Exception e)
            {
                // Retorna uma resposta de erro
                return await Response<List<TituloImpressaoDto>>.FailAsync(e.Message);
            }
        }
    }
}
