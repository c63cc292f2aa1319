/*
 * Carries the id of one installation for a request answered with an InstalacaoDto wrapped in
 * IResponse.
 */
using MediatR;
using ElleTra.Application.Models.DTOs;
using ElleTra.Shared.Wrapper;

namespace ElleTra.Application.Features.Instalacoes.Queries;

public class ObterInstalacaoQuery : IRequest<IResponse<InstalacaoDto>>
{
    public ObterInstalacaoQuery(int id)
    {
        Id = id;
    }

    public int Id { get; set; }
}
