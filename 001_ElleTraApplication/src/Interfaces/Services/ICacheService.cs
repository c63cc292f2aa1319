/*
 * Keyed cache: GetOrSetDataAsync reads through a factory; Remove drops a key.
 */
namespace ElleTra.Application.Interfaces.Services;

public interface ICacheService
{
    Task<T> GetOrSetDataAsync<T>(string key, Func<Task<T>> dataReceiveFactory, DateTimeOffset? absoluteExpiration = null);

    Task Remove(string key);
}
