/*
 * Declares a MediatR request that asks for a paged list of RecebimentoDto wrapped in IResponse.
 * Its paging and search settings come from BasePagedQuery, and the class adds no members of its
 * own.
 */
using AutoMapper;
using AutoMapper.QueryableExtensions;
using MediatR;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using ElleTra.Application.Interfaces.Context;
using ElleTra.Application.Interfaces.Services;
using ElleTra.Application.Models;
using ElleTra.Application.Models.DTOs;
using ElleTra.Domain.Entities;
using ElleTra.Shared.Wrapper;
using System.Linq.Dynamic.Core;
namespace ElleTra.Application.Features.Recebimentos.Queries
{
    public class RecebimentosPaginadosQuery : BasePagedQuery,
    IRequest<IResponse<ListaPaginada<RecebimentoDto>>>
    {
    }
}
