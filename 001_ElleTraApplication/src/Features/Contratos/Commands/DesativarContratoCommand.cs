/*
 * Carries only a contract Id for a deactivation request.
 */
using MediatR;
using ElleTra.Shared.Wrapper;

namespace ElleTra.Application.Features.Contratos.Commands;

public class DesativarContratoCommand : IRequest<IResponse>
{
    public int ContratoId { get; set; }
}
