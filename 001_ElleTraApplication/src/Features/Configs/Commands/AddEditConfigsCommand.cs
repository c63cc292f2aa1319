/*
 * Saves the single company configuration record from a DTO and returns its id wrapped in a
 * response. The handler rejects the request early if the model, the company name or the tax number
 * is missing. It then loads the first configuration row along with its three image entities. Any
 * image whose bytes were sent is written onto that row. After the save it removes the
 * "get-configs" cache entry, so the next ObterConfigsQuery reloads the record from the database.
 * Any exception is turned into a failed response carrying the exception message.
 */
using ElleTra.Application.Interfaces.Context;
using ElleTra.Application.Interfaces.Services;
using ElleTra.Application.Models.DTOs;
using ElleTra.Domain.Entities;
using ElleTra.Shared.Wrapper;
using System;
using System.Threading;
using System.Threading.Tasks;
using AutoMapper;
using MediatR;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;

namespace ElleTra.Application.Features.Configs.Commands;

public class AddEditConfigsCommand : IRequest<IResponse<int>>
{
    public ConfigDto Model { get; set; }
}

internal class AddEditConfigsHandler(ICacheService cacheService, IMapper mapper, IElleTraContext repo, ILogger<AddEditConfigsHandler> logger) : RepoMapperCacheHandler(cacheService, mapper, repo, logger), IRequestHandler<AddEditConfigsCommand, IResponse<int>>
{
    public async Task<IResponse<int>> Handle(AddEditConfigsCommand request, CancellationToken cancellationToken)
    {
        try
        {
            // The checks run in order and stop at the first failure, so the response carries a
            // single message.
            if (request.Model == null)
            {
                return await Response<int>.FailAsync("Modelo de configuração inválido");
            }

            if (string.IsNullOrEmpty(request.Model.RazaoSocial))
            {
                return await Response<int>.FailAsync("Razão Social é obrigatória");
            }

            if (string.IsNullOrEmpty(request.Model.Cnpj))
            {
                return await Response<int>.FailAsync("CNPJ é obrigatório");
            }

            // The code works with one row only: whichever row FirstOrDefaultAsync returns is the
            // one edited, and no new row is added here.
            var config = await repo.Configs
                .Include(x => x.SeloEtiqueta)
                .Include(x => x.ImagemFundo)
                .Include(x => x.LogoEmpresa)
                .FirstOrDefaultAsync();

            // An image is replaced only when its bytes are non-null. A null leaves the stored
            // image as it is. The `??=` creates the related entity the first time an image is
            // sent.
            if (request.Model.SeloEtiquetaBytes != null)
            {
                config.SeloEtiqueta ??= new();
                config.SeloEtiqueta.Nome = request.Model.SeloEtiquetaNomeArquivo;
                config.SeloEtiqueta.Bytes = request.Model.SeloEtiquetaBytes;
            }

            if (request.Model.ImagemFundoBytes != null)
            {
                config.ImagemFundo ??= new();
                config.ImagemFundo.Nome = request.Model.ImagemFundoNomeArquivo;
                config.ImagemFundo.Bytes = request.Model.ImagemFundoBytes;
            }

            if (request.Model.LogoEmpresaBytes != null)
            {
                config.LogoEmpresa ??= new();
                config.LogoEmpresa.Nome = request.Model.LogoEmpresaNomeArquivo;
                config.LogoEmpresa.Bytes = request.Model.LogoEmpresaBytes;
            }

            // Copies the remaining DTO fields onto the tracked entity, so SaveChangesAsync
            // persists them together with the image changes.
            mapper.Map(request.Model, config);
            
            await repo.SaveChangesAsync(cancellationToken);
            // Runs only after a successful save, so the cache is never cleared for a change that
            // was not written.
            await cacheService.Remove("get-configs");
            return await Response<int>.SuccessAsync(config.Id);
        }
        catch (Exception ex)
        {
            Console.WriteLine(ex.StackTrace);
            return await Response<int>.FailAsync(ex.Message);
        }
    }
}
