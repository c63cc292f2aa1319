/*
 * Declares a single asynchronous call that takes a RelatorioInadimplentesQuery and returns a
 * RelatorioInadinplentesDTO wrapped in IResponse.
 */
using ElleTra.Application.Features.Relatorios.Queries;
using ElleTra.Application.Models.DTOs;
using ElleTra.Application.Models.DTOs.Relatorios;
using ElleTra.Shared.Wrapper;

namespace ElleTra.Infra.Client.Managers.Relatorios;

public interface IRelatorioManager : IManager
{
    Task<IResponse<RelatorioInadinplentesDTO>> GerarRelatorioInadimplentesAsync(
        RelatorioInadimplentesQuery query);
}
