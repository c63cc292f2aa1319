/*
 * Sets or replaces a bank's logo from raw bytes and a file name. The handler loads the tracked
 * bank together with its logo and fails if the bank does not exist. It then creates a logo record
 * or overwrites the existing one, saves, and returns the logo's Id rather than the bank's.
 */
using AutoMapper;
using FluentValidation;
using MediatR;
using Microsoft.EntityFrameworkCore;
using ElleTra.Application.Interfaces.Context;
using ElleTra.Application.Interfaces.Services;
using ElleTra.Shared.Wrapper;

namespace ElleTra.Application.Features.Bancos.Commands
{
    public class DefinirLogoBancoCommand : IRequest<IResponse<int>>
    {
        public byte[] Bytes { get; set; }
        public string Nome { get; set; }
        public int BancoId { get; set; }
    }

    internal class DefinirLogoBancoHandler : RepoMapperCacheHandler, IRequestHandler<DefinirLogoBancoCommand, IResponse<int>>
    {
        public DefinirLogoBancoHandler(ICacheService cacheService, IMapper mapper, IElleTraContext repo, ILogger<DefinirLogoBancoHandler> logger) : base(cacheService, mapper, repo, logger)
        {

        }

        public async Task<IResponse<int>> Handle(DefinirLogoBancoCommand request, CancellationToken cancellationToken)
        {
            // The Include brings in any existing logo, so the else branch overwrites that row
            // instead of a second logo being created.
            var banco = await repo.Bancos.Include(x => x.LogoBanco).FirstOrDefaultAsync(x => x.Id == request.BancoId);

            if (banco is null)
            {
                return await Response<int>.FailAsync("Banco não encontrado.");
            }

            var agora = DateTime.Now;
            
            if(banco.LogoBanco is null)
            {
                banco.LogoBanco = new()
                {
                    Bytes = request.Bytes,
                    Nome = request.Nome,
                    CriadoEm = agora,
                    ModificadoEm = agora
                };
            }
            else
            {
                // Only the content, name and ModificadoEm change, so CriadoEm keeps the time of
                // the first upload.
                banco.LogoBanco.Bytes = request.Bytes;
                banco.LogoBanco.Nome = request.Nome;
                banco.LogoBanco.ModificadoEm = agora;
            }

            await repo.SaveChangesAsync(cancellationToken);
            
            // For a newly created logo, its Id is available here because it is read after
            // SaveChangesAsync.
            return await Response<int>.SuccessAsync(banco.LogoBanco.Id);
        }
    }
}
