/*
 * Declares a paged query for the contracts of clients, answered with a paged list of contract
 * DTOs.
 */
using ElleTra.Application.Models;
using ElleTra.Application.Models.DTOs;
using ElleTra.Shared.Wrapper;
using MediatR;

namespace ElleTra.Application.Features.Clientes.Queries;

public class ClienteContratosPaginadosQuery : BasePagedQuery, IRequest<IResponse<ListaPaginada<ContratoDto>>>
{
}
