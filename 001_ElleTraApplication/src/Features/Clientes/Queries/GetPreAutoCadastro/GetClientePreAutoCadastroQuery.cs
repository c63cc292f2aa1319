/*
 * Finds a client by email, with its municipality, and returns it mapped to an AutoCadastroCommand,
 * so the stored client data come back in the shape of the self-registration command. The handler
 * reads without tracking and fails with a message when no client has that email.
 */
using MediatR;
using ElleTra.Application.Features.Clientes.Commands.AutoCadastro;
using AutoMapper;
using FluentValidation;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using ElleTra.Application.Interfaces.Context;
using ElleTra.Application.Interfaces.Services;
using ElleTra.Shared.Wrapper;
using System.Threading;
using System.Threading.Tasks;
using System;

namespace ElleTra.Application.Features.Clientes.Queries.GetPreAutoCadastro
{
    public class GetPreCadastroQuery : IRequest<IResponse<AutoCadastroCommand>>
    {
        public string Email { get; set; }
    }

    internal class GetPreCadastroHandler : RepoMapperCacheHandler, IRequestHandler<GetPreCadastroQuery, IResponse<AutoCadastroCommand>>
    {
        public GetPreCadastroHandler(ICacheService cacheService, IMapper mapper, IElleTraContext repo, ILogger<GetPreCadastroHandler> logger)
            : base(cacheService, mapper, repo, logger)
        {
        }

        public async Task<IResponse<AutoCadastroCommand>> Handle(GetPreCadastroQuery request, CancellationToken cancellationToken)
        {
            // FirstOrDefaultAsync takes the first match, so if several clients share an email only
            // one is returned. Exceptions here are not caught and reach the caller.
            var cliente = await repo.Clientes
                .AsNoTracking()
                .Include(x => x.Municipio)
                .FirstOrDefaultAsync(x => x.Email == request.Email);

            if (cliente == null)
            {
                return await Response<AutoCadastroCommand>.FailAsync("Nenhum devoto encontrado com esse email.");
            }

            return await Response<AutoCadastroCommand>.SuccessAsync(mapper.Map<AutoCadastroCommand>(cliente));
        }
    }
    
}
