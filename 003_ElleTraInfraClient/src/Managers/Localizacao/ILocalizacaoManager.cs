/*
 * Declares location lookups, each wrapped in IResponse: the UfDto list, MunicipioDto by UF id
 * either whole or paged, and a BuscaCepDto for a cep string.
 */
using ElleTra.Application.Features;
using ElleTra.Application.Models;
using ElleTra.Application.Models.DTOs;
using ElleTra.Shared.Wrapper;

namespace ElleTra.Infra.Client.Managers.Localizacao;

public interface ILocalizacaoManager : IManager
{
    Task<IResponse<List<UfDto>>> GetUfs();
    Task<IResponse<List<MunicipioDto>>> GetMunicipiosPorUfId(int ufId);
    Task<IResponse<ListaPaginada<MunicipioDto>>> GetMunicipiosPorUfIdPaginados(BasePagedQuery query);
    Task<IResponse<BuscaCepDto>> BuscarCep(string cep);
}
