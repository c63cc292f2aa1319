/*
 * Contract that reads a FileModel into DadoGeracaoDistribuidaDto rows; ArquivoComprimido judges a
 * file name.
 */
using ElleTra.Application.Models;
using ElleTra.Application.Models.DTOs;
using ElleTra.Shared.Wrapper;

namespace ElleTra.Application.Interfaces.Services;

public interface IConcessionariaService
{
    Task<IResponse<List<DadoGeracaoDistribuidaDto>>> ObterDadosGeracaoDistribuidaAsync(FileModel fileModel);

    bool ArquivoComprimido(string nome);
}
