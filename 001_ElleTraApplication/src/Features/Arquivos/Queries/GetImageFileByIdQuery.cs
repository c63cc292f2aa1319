/*
 * Serves a stored file by id as an ImageFileModel of bytes, a content type taken from the name's
 * extension, and the name, reading the Arquivo row through ICacheService.
 */
using AutoMapper;
using Microsoft.EntityFrameworkCore;
using ElleTra.Application.Extentions;
using ElleTra.Application.Interfaces.Context;
using ElleTra.Application.Interfaces.Services;
using ElleTra.Application.Models;
using ElleTra.Shared.Wrapper;

namespace ElleTra.Application.Features.Arquivos.Queries;

public record GetImageFileByIdQuery(int Id) : IRequest<IResponse<ImageFileModel>>;

internal class GetImageFileByIdHandler(ICacheService cacheService, IMapper mapper, IElleTraContext repo, ILogger<GetImageFileByIdHandler> logger)
    : RepoMapperCacheHandler(cacheService, mapper, repo, logger), IRequestHandler<GetImageFileByIdQuery, IResponse<ImageFileModel>>
{
    public async Task<IResponse<ImageFileModel>> Handle(GetImageFileByIdQuery request, CancellationToken cancellationToken)
    {
        // The key carries the id, so each file is cached apart; AsNoTracking leaves the cached
        // entity outside change tracking.
        var arquivo = await cacheService.GetOrSetDataAsync($"get-bytes-arquivo_{request.Id}",
            () => repo.Arquivos.AsNoTracking().FirstOrDefaultAsync(x => x.Id == request.Id, cancellationToken));

        // A missing row and a row with null Bytes fail alike.
        if (arquivo?.Bytes == null)
        {
            return await Response<ImageFileModel>.FailAsync($"Nenhum arquivo encontrado com ID: {request.Id}");
        }

        // For a name like "foto.PNG", ContentType lowercases the extension and gives "image/png".
        return await Response<ImageFileModel>.SuccessAsync(new ImageFileModel(arquivo.Bytes, Extentions.Extentions.ContentType(arquivo.Nome), arquivo.Nome));
    }
}
