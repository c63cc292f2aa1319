/*
 * Declares a MediatR request with no parameters that expects a sequence of ConsumidoraGeradoraDto.
 */
using MediatR;
using ElleTra.Application.Models.DTOs;

namespace ElleTra.Application.Features.Instalacoes.Queries;

public class ObterConsumidorasInstalacaoQuery : IRequest<IEnumerable<ConsumidoraGeradoraDto>>
{
}
