/*
 * Carries the Id of the usina to fetch; its handler answers with an IResponse holding a UsinaDto.
 */
using MediatR;
using ElleTra.Application.Models.DTOs;
using ElleTra.Shared.Wrapper;

namespace ElleTra.Application.Features.Instalacoes.Queries;

public class ObterUsinaQuery(int id) : IRequest<IResponse<UsinaDto>>
{
    public int Id { get; set; } = id;
}
