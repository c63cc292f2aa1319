/*
 * Looks up a postal code (CEP) together with its Municipio and Uf. It strips separators from the
 * input, then reads the match through the cache service under a key built from the cleaned code.
 * The factory lambda queries the database when the cache needs filling. The found entity, or null
 * from FirstOrDefaultAsync when nothing matches, is mapped to BuscaCepDto.
 */
using AutoMapper;
using Microsoft.EntityFrameworkCore;
using ElleTra.Application.Interfaces.Context;
using ElleTra.Application.Interfaces.Services;
using ElleTra.Application.Models.DTOs;
using ElleTra.Shared.Wrapper;
using System.Text.RegularExpressions;

namespace ElleTra.Application.Features.Localidades.Queries;

public class BuscaCepQuery : IRequest<IResponse<BuscaCepDto>>
{
    public BuscaCepQuery(string cep)
    {
        Cep = cep;
    }

    public string Cep { get; set; }
}

internal class GetEndByCepHandler : IRequestHandler<BuscaCepQuery, IResponse<BuscaCepDto>>
{
    private readonly ICacheService cacheService;
    private readonly IElleTraContext repo;
    private readonly IMapper mapper;

    public GetEndByCepHandler(ICacheService cacheService, IElleTraContext repo, IMapper mapper)
    {
        this.cacheService = cacheService;
        this.repo = repo;
        this.mapper = mapper;
    }

    public async Task<IResponse<BuscaCepDto>> Handle(BuscaCepQuery request, CancellationToken cancellationToken)
    {
        // Removes hyphens, dots and spaces, so "12.345-678" becomes "12345678". Formatted and bare
        // inputs then share one cache key and one database comparison. A null Cep throws here, and
        // no try/catch turns that into a failed response.
        var cep = Regex.Replace(request.Cep, @"[-. ]", "");

            // Unlike the Municipio and Uf lookups, no expiry is passed here.
            var result = await cacheService.GetOrSetDataAsync($"get-cep.{cep}", async () =>
            {
                return await repo.Ceps
                                 .Include(x => x.Municipio)
                                 .Include(x => x.Uf)
                                 .Where(x => x.NumeroCep == cep)
                                 .FirstOrDefaultAsync();
        });

        return await Response<BuscaCepDto>.SuccessAsync(mapper.Map<BuscaCepDto>(result));
    }
}
