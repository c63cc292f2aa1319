/*
 * Marks a Consorcio as excluded by id rather than removing it, turning an unknown id or any
 * exception into a failed IResponse.
 */
using ElleTra.Application.Interfaces.Context;
using ElleTra.Application.Interfaces.Services;
using ElleTra.Shared.Wrapper;
using AutoMapper;
using MediatR;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;

namespace ElleTra.Application.Features.Consorcios.Commands;

public class ExcluirConsorcioCommand : IRequest<IResponse>
{
    public int Id { get; set; }

    public ExcluirConsorcioCommand(int id)
    {
        Id = id;
    }
}

internal class ExcluirConsorcioHandler(ICacheService cacheService, IMapper mapper, IElleTraContext repo, ILogger<ExcluirConsorcioHandler> logger) : RepoMapperCacheHandler(cacheService, mapper, repo, logger), IRequestHandler<ExcluirConsorcioCommand, IResponse>
{
    public async Task<IResponse> Handle(ExcluirConsorcioCommand request, CancellationToken cancellationToken)
    {
        try
        {
            // A tracked query, so the change to Excluido is saved.
            var entity = await repo.Consorcios.FirstOrDefaultAsync(x => x.Id == request.Id, cancellationToken);

            if (entity == null)
            {
                // The id goes into the message, e.g. Id 7 ends the text with "com ID: 7".
                return await Response.FailAsync($"Nenhum consórcio encontrado com ID: {request.Id}");
            }

            // Setting the flag is the whole delete; the row stays in the table.
            entity.Excluido = true;

            await repo.SaveChangesAsync(cancellationToken);

            return await Response.SuccessAsync();
        }
        catch (Exception ex)
        {
            // Only ex.Message reaches the caller.
            return await Response.FailAsync(ex.Message);
        }
    }
}
