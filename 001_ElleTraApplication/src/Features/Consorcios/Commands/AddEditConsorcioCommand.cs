/*
 * Creates or updates a consórcio from a DTO, depending on the DTO's Id. Both paths check that a
 * name is given and that no other consórcio already uses it, collecting messages in a list instead
 * of returning at once. If any message was collected, the handler returns them all and skips
 * SaveChangesAsync, so nothing is persisted. On success it returns the entity's id. Exceptions
 * become a failed response with the exception message.
 */
using ElleTra.Application.Interfaces.Context;
using ElleTra.Application.Interfaces.Services;
using ElleTra.Application.Models.DTOs;
using ElleTra.Domain.Entities;
using ElleTra.Shared.Wrapper;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using AutoMapper;
using MediatR;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;

namespace ElleTra.Application.Features.Consorcios.Commands;

public class AddEditConsorcioCommand : IRequest<IResponse<int>>
{
    public ConsorcioDto Model { get; set; }
}

internal class AddEditConsorcioHandler(ICacheService cacheService, IMapper mapper, IElleTraContext repo, ILogger<AddEditConsorcioHandler> logger) : RepoMapperCacheHandler(cacheService, mapper, repo, logger), IRequestHandler<AddEditConsorcioCommand, IResponse<int>>
{
    public async Task<IResponse<int>> Handle(AddEditConsorcioCommand request, CancellationToken cancellationToken)
    {
        try
        {
            var m = request.Model;
            var erros = new List<string>();
            Consorcio? entity = null;

            // Any Id below 1, such as 0 or -5, is treated as a new record.
            if (request.Model.Id < 1)
            {
                if(string.IsNullOrEmpty(m.Nome))
                {
                    erros.Add("O nome do consórcio deve ser informado");
                }
                else if (repo.Consorcios.Any(x => x.Nome.Equals(m.Nome)))
                {
                    erros.Add("Já existe um consórcio cadastrado com esse nome");
                }

                // The entity is mapped and added to the context even when validation failed. It is
                // only written if the error list stays empty.
                entity = mapper.Map<Consorcio>(m);
                await repo.Consorcios.AddAsync(entity);
            }
            else
            {
                if (string.IsNullOrEmpty(m.Nome))
                {
                    erros.Add("O nome do consórcio deve ser informado");
                }
                else if (repo.Consorcios.Any(x => x.Nome.Equals(m.Nome) && x.Id != m.Id))
                {
                    erros.Add("Já existe um consórcio cadastrado com esse nome");
                }

                entity = await repo.Consorcios.FirstOrDefaultAsync(x => x.Id == m.Id);

                // A missing record returns at once, before any collected validation messages are
                // reported.
                if (entity == null)
                {
                    return await Response<int>.FailAsync($"Nenhum consórcio encontrado com ID: {m.Id}");
                }
                else
                {
                    mapper.Map(m, entity);
                }
            }

            if (erros.Any())
                return await Response<int>.FailAsync(erros);
            else
            {
                await repo.SaveChangesAsync(cancellationToken);
            }

            // For a new record the Id is read after SaveChangesAsync, when EF Core has filled in
            // the generated key.
            return await Response<int>.SuccessAsync(entity.Id);
        }
        catch (Exception ex)
        {
            return await Response<int>.FailAsync(ex.Message);
        }
    }
}
