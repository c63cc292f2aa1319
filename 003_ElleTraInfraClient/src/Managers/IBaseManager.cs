using ElleTra.Application.Features;
using ElleTra.Application.Models;
using ElleTra.Shared.Wrapper;

namespace ElleTra.Infra.Client.Managers;

/// <summary>
/// Paged list, read, save, delete and full list of one kind of record. A manager that does not
/// offer one of them leaves the default, which throws NotSupportedException.
/// </summary>
public interface IBaseManager<T> : IManager
{
    Task<IResponse<ListaPaginada<T>>> ObterPaginadosAsync(BasePagedQuery query);

    Task<IResponse<T>> ObterAsync(int id) => throw new NotSupportedException();

    Task<IResponse<int>> SalvarAsync(T model) => throw new NotSupportedException();

    Task<IResponse> ExcluirAsync(int id) => throw new NotSupportedException();

    Task<IResponse<List<T>>> ObterTodosAsync() => throw new NotSupportedException();
}
