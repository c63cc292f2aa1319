/*
 * Creates or updates an account from a ContaDto. An Id below 1 selects creation, and any other Id
 * updates the stored account with that Id. In both cases the response carries the account's Id
 * after saving, or a failure when the Id to edit does not exist.
 */
using AutoMapper;
using MediatR;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using ElleTra.Application.Interfaces.Context;
using ElleTra.Application.Interfaces.Services;
using ElleTra.Application.Models.DTOs;
using ElleTra.Domain.Entities;
using ElleTra.Shared.Wrapper;

namespace ElleTra.Application.Features.Contas.Commands
{
    public class AddEditContaCommand : IRequest<IResponse<int>>
    {
        public ContaDto Model { get; set; } = null!;
        public AddEditContaCommand()
        {
        }
    }

    internal class AddEditContaHandler(ICacheService cacheService, IMapper mapper, IElleTraContext repo, ILogger<AddEditContaHandler> logger) : RepoMapperCacheHandler(cacheService, mapper, repo, logger), IRequestHandler<AddEditContaCommand, IResponse<int>>
    {
        public async Task<IResponse<int>> Handle(AddEditContaCommand request, CancellationToken cancellationToken)
        {
            Conta item;

            if (request.Model.Id < 1)
            {
                item = mapper.Map<Conta>(request.Model);
                item.DataCadastro = DateTime.Now;
                // Only new accounts get their balance derived here: starting balance plus fixed
                // change, so SaldoInicial 100 and TrocoFixo 50 give Saldo 150; edits do not
                // recompute it.
                item.Saldo = item.SaldoInicial + item.TrocoFixo;
                await repo.Contas.AddAsync(item);
            }
            else
            {
                item = await repo.Contas.FirstOrDefaultAsync(x => x.Id == request.Model.Id);

                if (item is null)
                {
                    return await Response<int>.FailAsync("Conta não encontrada");
                }

                // Mapping onto the tracked entity copies the DTO's values into it, so
                // SaveChangesAsync writes them as an update.
                item = mapper.Map(request.Model, item);
            }

            await repo.SaveChangesAsync(cancellationToken);

            return await Response<int>.SuccessAsync(item.Id);
        }
    }
}
