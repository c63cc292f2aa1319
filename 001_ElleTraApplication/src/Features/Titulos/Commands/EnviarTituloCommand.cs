/*
 * Request naming one title by TituloId, answered with a plain response.
 */
using MediatR;
using ElleTra.Shared.Wrapper;

namespace ElleTra.Application.Features.Titulos.Commands;
public class EnviarTituloCommand : IRequest<IResponse>
{
    public int TituloId { get; set; }
}
