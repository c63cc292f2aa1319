/*
 * Builds a billing prospect for one collection wallet and reference month and year. It loads the
 * active contracts chosen by the request's prospect mode, then reads that period's
 * distributed-generation rows for their installation numbers. Each contract becomes one item
 * carrying the consumption, the injected energy and the contract's discount and unit price.
 * Missing client registration fields are added to the item as problem messages. Any exception is
 * logged and returned as a failed response instead of being thrown.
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

namespace ElleTra.Application.Features.Faturas.Queries;
internal class ObterProspectoFaturamentoHandler : RepoMapperCacheHandler, IRequestHandler<ObterProspectoFaturamentoQuery, IResponse<ProspectoCobrancaDto>>
{
    public ObterProspectoFaturamentoHandler(ICacheService cacheService, IMapper mapper, IElleTraContext repo, ILogger<ObterProspectoFaturamentoHandler> logger) : base(cacheService, mapper, repo, logger)
    {
    }

    public async Task<IResponse<ProspectoCobrancaDto>> Handle(ObterProspectoFaturamentoQuery request, CancellationToken cancellationToken)
    {
        try
        {
            // The header copies the requested wallet and period; the loop below adds the items to
            // it.
            var prospecto = new ProspectoCobrancaDto()
            {
                CarteiraCobrancaId = request.CarteiraCobrancaId,
                AnoRef = request.Ano,
                MesRef = request.Mes
            };

            // Read-only query; client, installation and wallet are eager-loaded because the loop
            // reads their fields after the query has run.
            var query = repo.Contratos
                .AsNoTracking()
                .Include(x => x.Cliente)
                .ThenInclude(x => x.Municipio)
                .ThenInclude(x => x.Uf)
                .Include(x => x.Instalacao)
                .Include(x => x.CarteiraCobranca)
                .ThenInclude(x => x.Banco)
                .Where(x => x.Status == Domain.Enums.EstadoContrato.Ativo);

            // Every branch keeps the wallet, requires no payment already recorded for the same
            // month and year, and requires a consumer installation; request.Id is matched to a
            // group, client or installation id depending on the mode.
            if (request.TipoProspeccao == TipoProspeccao.Todos)
                query = query.Where(x => x.CarteiraCobrancaId == request.CarteiraCobrancaId && !x.Pagamentos.Any(p => p.MesRef == request.Mes && p.AnoRef == request.Ano) && x.Instalacao.Consumidora);
            else if (request.TipoProspeccao == TipoProspeccao.Grupo)
                query = query.Where(x => x.CarteiraCobrancaId == request.CarteiraCobrancaId && x.Cliente.GrupoClienteId == request.Id && !x.Pagamentos.Any(p => p.MesRef == request.Mes && p.AnoRef == request.Ano) && x.Instalacao.Consumidora);
            else if (request.TipoProspeccao == TipoProspeccao.Cliente)
                query = query.Where(x => x.CarteiraCobrancaId == request.CarteiraCobrancaId && x.ClienteId == request.Id && !x.Pagamentos.Any(p => p.MesRef == request.Mes && p.AnoRef == request.Ano) && x.Instalacao.Consumidora);
            else if (request.TipoProspeccao == TipoProspeccao.Instalacao)
                query = query.Where(x => x.CarteiraCobrancaId == request.CarteiraCobrancaId && x.InstalacaoId == request.Id && !x.Pagamentos.Any(p => p.MesRef == request.Mes && p.AnoRef == request.Ano) && x.Instalacao.Consumidora);

            var contratros = await query.ToListAsync();

            // The loaded contracts' installation numbers are passed as an array to Contains for
            // this period; Compensacao > 0 also drops rows where it is null.
            var dados = await repo.DadosGeracaoDistribuida
                .Where(x => contratros.Select(ct => ct.Instalacao.NumeroInstalacao).ToArray().Contains(x.Instalacao) && x.PeriodoAno == request.Ano && x.PeriodoMes == request.Mes && x.Compensacao > 0)
                .Select(x => new { x.Instalacao, x.Compensacao, x.Consumo, x.Modo })
                .ToListAsync();


            foreach (var c in contratros)
            {
                // Null means the installation has no generation row for the period; if several
                // rows match, FirstOrDefault takes one with no defined order.
                var consumoCompensacao = dados.FirstOrDefault(x => x.Instalacao == c.Instalacao.NumeroInstalacao);

                // With no matching row, Consumo and Injetado are 0 and Modo is Encargos. For
                // example, a row with Compensacao 150 and Consumo null gives Injetado 150 and
                // Consumo 0. The Value access cannot hit null because of the filter above.
                var item = new ItemPropectoCobrancaDto()
                {
                    NomeCliente = c.Cliente.Nome,
                    InstalacaoCadastrada = c is not null,
                    CriacaoLocal = consumoCompensacao is null,
                    Consumo = consumoCompensacao is null ? 0 : consumoCompensacao.Consumo ?? 0,
                    Injetado = consumoCompensacao is null ? 0 : consumoCompensacao.Compensacao!.Value,
                    NumeroInstalacao = c.Instalacao.NumeroInstalacao,
                    Desconto = c?.Desconto ?? 0,
                    ValorUnitario = c?.ValorKwh ?? 0,
                    Modo = consumoCompensacao is null ? Domain.Enums.ModoDadoGeracao.Encargos : consumoCompensacao.Modo,
                };

                // These checks never drop the contract; each missing field only adds a message
                // that names the client and contract ids.
                if (string.IsNullOrEmpty(c.Cliente.EndCep))
                    item.Problemas.Add($"Cliente '{c.Cliente.Nome}' sem CEP cadastrado. ID Cliente / ID do Contrato: {c.ClienteId} / {c.Id}");

                if (string.IsNullOrEmpty(c.Cliente.CpfCnpj))
                    item.Problemas.Add($"Cliente '{c.Cliente.Nome}' sem CPF/CNPJ cadastrado. ID Cliente / ID do Contrato: {c.ClienteId} / {c.Id}");

                if (!c.Cliente.MunicipioId.HasValue)
                    item.Problemas.Add($"Cliente '{c.Cliente.Nome}' sem Município cadastrado. ID Cliente / ID do Contrato: {c.ClienteId} / {c.Id}");


                if (string.IsNullOrEmpty(c.Cliente.EndBairro))
                    item.Problemas.Add($"Cliente '{c.Cliente.Nome}' sem Bairro cadastrado. ID Cliente / ID do Contrato: {c.ClienteId} / {c.Id}");


                if (string.IsNullOrEmpty(c.Cliente.EndLogradouro))
                    item.Problemas.Add($"Cliente '{c.Cliente.Nome}' sem Logradouro cadastrado. ID Cliente / ID do Contrato: {c.ClienteId} / {c.Id}");

                prospecto.DadosFaturar.Add(item);

            }


            // An empty contract list still succeeds, with no items.
            return await Response<ProspectoCobrancaDto>.SuccessAsync(prospecto);
        }
        catch (Exception ex)
        {
            // The exception message goes back to the caller as the failure text.
            logger.LogError(ex, "Erro ao obter prospecto de faturamento");
            return await Response<ProspectoCobrancaDto>.FailAsync(ex.Message);
        }
    }
}
