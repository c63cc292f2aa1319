using ElleTra.Application.Models;
using ElleTra.Shared.Wrapper;

namespace ElleTra.Infra.Client.Managers.Arquivos;

/// <summary>
/// Files sent to the server for processing.
/// </summary>
public interface IArquivoManager : IManager
{
    Task<IResponse> ProcessarArquivoFaturasAsync(FileModel arquivo);
}
