/*
 * Loads one installation by its id and returns it as a UsinaDto wrapped in a success or failure
 * response. The query projects the installation row, its client, type, municipality and state into
 * the DTO inside the database query, together with several figures computed from related tables.
 * Handle then passes the projected object through the mapper and wraps it. Any exception is logged
 * and turned into a failed response carrying only the exception message.
 */
using AutoMapper;
using MediatR;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using ElleTra.Application.Interfaces.Context;
using ElleTra.Application.Interfaces.Services;
using ElleTra.Application.Models.DTOs;
using ElleTra.Shared.Wrapper;

namespace ElleTra.Application.Features.Instalacoes.Queries;

/// <summary>
/// MediatR handler for ObterUsinaQuery; repo, mapper and logger come from the shared base handler.
/// </summary>
internal class ObterUsinaHandler : RepoMapperCacheHandler, IRequestHandler<ObterUsinaQuery, IResponse<UsinaDto>>
{
    /// <summary>
    /// All four services go to the base constructor, which holds the members this handler reads.
    /// </summary>
    public ObterUsinaHandler(ICacheService cacheService, IMapper mapper, IElleTraContext repo, ILogger<ObterUsinaHandler> logger) :
        base(cacheService, mapper, repo, logger)
    { }

    /// <summary>
    /// Resolves request.Id to a single installation; a missing id leaves the projected value null
    /// before mapping.
    /// </summary>
    public async Task<IResponse<UsinaDto>> Handle(ObterUsinaQuery request, CancellationToken cancellationToken)
    {
        // Catching every exception means a cancelled token or a database error both end as a Fail
        // response instead of propagating.
        try
        {
            // The Select runs in the database, so computed fields come back in one query.
            // GeracaoRestante subtracts the summed MediaConsumo of linked consumers from
            // GeracaoOferecia, e.g. 1000 offered minus 300 and 250 gives 450. QuotaUtilizada sums
            // Quota over every ConsumidorasGeradoras row whose GeradoraId equals this
            // installation's id, e.g. 40 and 35 give 75. PeridoSaldo takes the newest Periodo
            // across all DadosGeracaoDistribuida rows, formatted as two-digit month and four-digit
            // year.
            var usina = await repo.Instalacoes.Include(x => x.Geradoras)
                                                 .ThenInclude(x => x.Geradora)
                                              .Include(x => x.Consumidoras)
                                              .Include(x => x.Municipio).ThenInclude(x => x.Uf)
                                              .Include(x => x.TipoInstalacao)
                                              .AsNoTracking()
                                              .Select(x => new UsinaDto
                                              {
                                                  Id = x.Id,
                                                  NumeroInstalacao = x.NumeroInstalacao,
                                                  ClienteId = x.ClienteId,
                                                  ClienteNome = x.Cliente.Nome,
                                                  TipoInstalacaoId = x.TipoInstalacaoId,
                                                  TipoInstalacaoDescricao = x.TipoInstalacao.Descricao,
                                                  TipoLigacaoPadrao = x.TipoInstalacao.TipoLigacaoPadrao,
                                                  MesmoEnderecoCliente = x.MesmoEnderecoCliente,
                                                  EndLogradouro = x.EndLogradouro,
                                                  EndNumero = x.EndNumero,
                                                  EndComplemento = x.EndComplemento,
                                                  EndBairro = x.EndBairro,
                                                  EndCep = x.EndCep,
                                                  MunicipioId = x.MunicipioId,
                                                  CepId = x.CepId,
                                                  MunicipioNome = x.Municipio != null ? x.Municipio.Nome : null,
                                                  UfId = x.Municipio.UfId,
                                                  UfSigla = x.Municipio != null && x.Municipio.Uf != null ? x.Municipio.Uf.Sigla : null,
                                                  Geradora = x.Geradora,
                                                  Consumidora = x.Consumidora,
                                                  MediaConsumo = x.MediaConsumo,
                                                  GeracaoOferecia = x.GeracaoOferecia,
                                                  GeracaoRestante = x.GeracaoOferecia - x.Consumidoras.Sum(c => c.Consumidora.MediaConsumo),
                                                  QuantidadeInversores = x.QuantidadeInversores,
                                                  PotenciaIndividualInversores = x.PotenciaIndividualInversores,
                                                  QuantidadeMaximaModulosPorInversor = x.QuantidadeMaximaModulosPorInversor,
                                                  PotenciaMaximaModulosPorInversor = x.PotenciaMaximaModulosPorInversor,
                                                  QuantidadeModulos = x.QuantidadeModulos,
                                                  PotenciaIndividualModulos = x.PotenciaIndividualModulos,
                                                  PossuiTelhado = x.PossuiTelhado,
                                                  PeridoSaldo = repo.DadosGeracaoDistribuida.OrderByDescending(dg => dg.Periodo).FirstOrDefault().Periodo.ToString("MM/yyyy"),
                                                  QuotaUtilizada = repo.ConsumidorasGeradoras.Where(dg => dg.GeradoraId == x.Id).Sum(dg => dg.Quota),
                                              })
                                              .FirstOrDefaultAsync(x => x.Id == request.Id, cancellationToken);

            // The result depends on the map configured from UsinaDto to UsinaDto.
            var retorno = mapper.Map<UsinaDto>(usina);

            // The success wrapper is awaited because SuccessAsync returns a task.
            return await Response<UsinaDto>.SuccessAsync(retorno);
        }
        catch (Exception ex)
        {
            // The full exception, with stack trace, is logged; the caller only sees its message.
            logger.LogError(ex, ex.Message);
            // The failed response carries the exception message and no UsinaDto.
            return Response<UsinaDto>.Fail(ex.Message);
        }
    }
}
