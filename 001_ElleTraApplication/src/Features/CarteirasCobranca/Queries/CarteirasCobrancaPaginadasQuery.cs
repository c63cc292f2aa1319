/*
 * Has no fields of its own: the paging parameters come from BasePagedQuery, and the answer is a
 * ListaPaginada of CarteiraCobrancaDto.
 */
using FluentValidation;
using MediatR;
using ElleTra.Application.Models;
using ElleTra.Application.Models.DTOs;
using ElleTra.Shared.Wrapper;

namespace ElleTra.Application.Features.CarteirasCobranca.Queries
{
    public class CarteirasCobrancaPaginadasQuery : BasePagedQuery, IRequest<IResponse<ListaPaginada<CarteiraCobrancaDto>>>
    {
    }
}
