/*
 * MediatR request carrying a cliente id, answered with a response that wraps an
 * AddEditClienteCommand.
 */
using MediatR;
using ElleTra.Application.Features.Clientes.Commands.AddEditCliente;
using ElleTra.Shared.Wrapper;

namespace ElleTra.Application.Features.Clientes.Queries.GetAddEditCliente;

public class GetAddEditClienteQuery : IRequest<IResponse<AddEditClienteCommand>>
{
    public GetAddEditClienteQuery(int id)
    {
        Id = id;
    }

    public int Id { get; set; }
}
