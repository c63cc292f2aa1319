/*
 * Defines the request for a paged list of installations as InstalacaoDto. It adds no fields to the
 * paging, search and ordering members it inherits from BasePagedQuery.
 */
using AutoMapper;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using ElleTra.Application.Interfaces.Context;
using ElleTra.Application.Interfaces.Services;
using ElleTra.Application.Models;
using ElleTra.Application.Models.DTOs;
using ElleTra.Shared.Wrapper;
using System.Linq.Dynamic.Core;

namespace ElleTra.Application.Features.Instalacoes.Queries;


public class InstalacoesPaginadasQuery : BasePagedQuery, IRequest<IResponse<ListaPaginada<InstalacaoDto>>>
{
    
}
