/*
 * Mediator request whose handler answers with a ProspectoCobrancaDto. It carries a TipoProspeccao,
 * a target Id, a month and year, the collection wallet id, and a list of DadoGeracaoDistribuidaDto
 * rows.
 */
using AutoMapper;
using MediatR;
using Microsoft.Extensions.Logging;
using ElleTra.Application.Interfaces.Context;
using ElleTra.Application.Interfaces.Services;
using ElleTra.Application.Models.DTOs;
using ElleTra.Shared.Wrapper;

namespace ElleTra.Application.Features.Faturas.Queries
{
    public class ObterProspectoFaturamentoQuery : IRequest<IResponse<ProspectoCobrancaDto>>
    {
        public TipoProspeccao TipoProspeccao { get; set; }
        public int Id { get; set; }
        public int Mes { get; set; }
        public int Ano { get; set; }
        public int CarteiraCobrancaId { get; set; }
        public List<DadoGeracaoDistribuidaDto> Dados { get; set; }
    }
}
