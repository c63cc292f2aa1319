/*
 * Declares a request to generate customer labels and a request for a label template, each carrying
 * a ConfigEtiqueta, plus a handler for the label request. The handler answers every call with the
 * same failure message and never reads the selected Clientes or the configuration.
 */
using AutoMapper;

using MediatR;

using Microsoft.Extensions.Logging;

using ElleTra.Application.Features.Clientes.Queries.GetAddEditCliente;
using ElleTra.Application.Interfaces.Context;
using ElleTra.Application.Interfaces.Services;
using ElleTra.Application.Models;
using ElleTra.Domain.Entities;
using ElleTra.Shared.Wrapper;

using System.Linq.Dynamic.Core;

namespace ElleTra.Application.Features.Clientes.Queries.GerarEtiquetas
{
    public class GerarEtiquetasQuery : IRequest<IResponse<FileModel>>
    {
        /// <summary>
        /// These are the ids of the customers whose labels are requested; Handle never reads them.
        /// </summary>
        public int[] Clientes { get; set; }
        public ConfigEtiqueta ConfigEtiqueta { get; set; }
    }

    internal class GerarEtiquetasHandler :
         RepoMapperCacheHandler,
         IRequestHandler<GerarEtiquetasQuery, IResponse<FileModel>>
    {
        public GerarEtiquetasHandler(
            ICacheService cacheService,
            IMapper mapper,
            IElleTraContext repo,
            ILogger<GerarEtiquetasHandler> logger
            ) : base(cacheService, mapper, repo, logger) { }

        public async Task<IResponse<FileModel>> Handle(GerarEtiquetasQuery request, CancellationToken cancellationToken)
        {
            // The failure is returned unconditionally, so callers of this query never receive a
            // FileModel.
            return await Response<FileModel>.FailAsync("Disponível em breve....");
            
        }
    }


    public class GerarGabaritoQuery : IRequest<IResponse<FileModel>>
    {
        public ConfigEtiqueta ConfigEtiqueta { get; set; }
    }
}
