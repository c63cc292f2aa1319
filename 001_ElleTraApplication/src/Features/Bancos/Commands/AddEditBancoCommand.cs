/*
 * Creates or updates a bank record from a BancoDto, optionally attaching a logo file. An Id below
 * 1 takes the create path: the DTO is mapped to a new Banco, given a new logo when a file is
 * present, and added. Any other Id loads the tracked bank with its logo, fails if it is absent,
 * maps the DTO onto it, then overwrites the existing logo or creates one. Both paths end in a
 * single save and return the bank's Id.
 */
using AutoMapper;
using FluentValidation;
using MediatR;
using Microsoft.EntityFrameworkCore;
using ElleTra.Application.Interfaces.Context;
using ElleTra.Application.Interfaces.Services;
using ElleTra.Application.Models.DTOs;
using ElleTra.Domain.Entities;
using ElleTra.Shared.Wrapper;

namespace ElleTra.Application.Features.Bancos.Commands
{
    public class AddEditBancoCommand : IRequest<IResponse<int>>
    {
        public BancoDto Model { get; set; }
    }

    internal class AddEditBancoHandler : RepoMapperCacheHandler, IRequestHandler<AddEditBancoCommand, IResponse<int>>
    {
        public AddEditBancoHandler(ICacheService cacheService, IMapper mapper, IElleTraContext repo, ILogger<AddEditBancoHandler> logger) : base(cacheService, mapper, repo, logger)
        {
            
        }

        public async Task<IResponse<int>> Handle(AddEditBancoCommand request, CancellationToken cancellationToken)
        {
            var agora = DateTime.Now;

            Banco entity;
            // Zero or a negative Id means "new", so a DTO with Id 0 is inserted; an Id of 5 is
            // looked up and edited.
            if (request.Model.Id < 1)
            {

                entity = mapper.Map<Banco>(request.Model);

                // Without a FileModel no logo is created here, and on the update path the stored
                // logo is left as it was.
                if(request.Model.FileModel is not null)
                {
                    entity.LogoBanco = new()
                    {
                        Nome = request.Model.FileModel.Nome,
                        Bytes = request.Model.FileModel.Bytes,
                        CriadoEm = agora,
                        ModificadoEm = agora
                    };
                }

                await repo.Bancos.AddAsync(entity);
            }
            else
            {

                // The Include loads the current logo so the branch below can reuse its row, and
                // the query is tracked so the later save persists the edits.
                entity = await repo.Bancos
                    .Include(x => x.LogoBanco)
                    .FirstOrDefaultAsync(x => x.Id == request.Model.Id);

                if (entity == null)
                {
                    return await Response<int>.FailAsync("Banco não encontrado");
                }

                // Mapping onto the loaded instance instead of a new one keeps it tracked, so the
                // save writes an update rather than an insert.
                mapper.Map(request.Model, entity);

                if (request.Model.FileModel is not null)
                {
                    // The existing logo row is reused, so CriadoEm keeps its first value and only
                    // ModificadoEm moves.
                    if(entity.LogoBanco is not null)
                    {
                        entity.LogoBanco.Bytes = request.Model.FileModel.Bytes;
                        entity.LogoBanco.Nome = request.Model.FileModel.Nome;
                        entity.LogoBanco.ModificadoEm = agora;
                    }
                    else
                    {
                        entity.LogoBanco = new()
                        {
                            Nome = request.Model.FileModel.Nome,
                            Bytes = request.Model.FileModel.Bytes,
                            CriadoEm = agora,
                            ModificadoEm = agora
                        };
                    }
                }

            }



            await repo.SaveChangesAsync(cancellationToken);

            // Id is read after the save so that a new bank's database-generated key is already
            // filled in.
            return await Response<int>.SuccessAsync(entity.Id);
        }
    }
}
