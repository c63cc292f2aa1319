/*
 * Returns a page of non-deleted users as DTOs together with the total count. Busca and Ordenacao
 * are applied as System.Linq.Dynamic.Core string expressions. The count is taken after filtering
 * and before paging. Skip and Take trim the list only when both are given.
 */
using AutoMapper;

using MediatR;

using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;

using System.Linq;
using System.Linq.Dynamic.Core;

using ElleTra.Application.Interfaces.Context;
using ElleTra.Application.Interfaces.Services;
using ElleTra.Application.Models;
using ElleTra.Application.Models.DTOs;
using ElleTra.Domain.Entities;
using ElleTra.Shared.Wrapper;

namespace ElleTra.Application.Features.Usuarios.Queries;

public class UsuariosPaginadosQuery : BasePagedQuery, IRequest<IResponse<ListaPaginada<UsuarioDto>>>
{
}

internal class UsuariosPaginadosHandler(ICacheService cacheService, 
    IMapper mapper, IElleTraContext repo, ILogger<UsuariosPaginadosHandler> logger)
    : RepoMapperCacheHandler(cacheService, mapper, repo, logger),
    IRequestHandler<UsuariosPaginadosQuery, IResponse<ListaPaginada<UsuarioDto>>>
{
    public async Task<IResponse<ListaPaginada<UsuarioDto>>> Handle(UsuariosPaginadosQuery request, CancellationToken cancellationToken)
    {
        IQueryable<Usuario> query = repo.Usuarios
            .AsNoTracking()
            .Include(x => x.GrupoUsuario)
            .Include(x => x.CaixaDestinoFechamento)
            .Include(x => x.CaixaRecebimento)
            .Include(x => x.FotoUsuario)
            .Where(x => !x.Excluido);
        var ret = new ListaPaginada<UsuarioDto>();

        // Busca is dynamic predicate text, e.g. "Id > 10"; Ordenacao is ordering text, e.g. "Id
        // desc". Either one is skipped when empty.
        if (!string.IsNullOrEmpty(request.Busca))
            query = query.Where(request.Busca);
        if (!string.IsNullOrEmpty(request.Ordenacao))
            query = query.OrderBy(request.Ordenacao);

        // Counted before paging so Total is the full filtered size, e.g. 57 matches with Skip 20
        // and Take 10 give Total 57 and 10 items.
        ret.Total = await query.CountAsync();
        // Skip alone or Take alone is ignored, and every filtered row is returned.
        if (request.Skip != null)
        {
            if (request.Take != null)
            {
                query = query.Skip(request.Skip!.Value).Take(request.Take!.Value);
            }
        }

        var l = await query.ToListAsync();
        ret.Itens = mapper.Map<List<UsuarioDto>>(l);
        return await Response<ListaPaginada<UsuarioDto>>.SuccessAsync(ret);
    }
}
