/*
 * Wraps IMemoryCache as get-or-load: a hit returns the stored value, and a miss runs the factory
 * and stores any non-null result.
 */
using ElleTra.Application.Interfaces.Services;
using Microsoft.Extensions.Caching.Memory;

namespace ElleTra.Server.Services;

public class CacheService(IMemoryCache cache) : ICacheService
{
    public async Task<T> GetOrSetDataAsync<T>(string key, Func<Task<T>> dataReceiveFactory, DateTimeOffset? absoluteExpiration = null)
    {
        if (cache.TryGetValue(key, out T value))
            return value;

        value = await dataReceiveFactory();

        // A null result is not kept, so a later call looks again.
        if (value is not null)
        {
            // Without an expiration, the entry stays until Remove is called or the cache evicts
            // it.
            if (absoluteExpiration.HasValue)
                cache.Set(key, value, absoluteExpiration.Value);
            else
                cache.Set(key, value);
        }

        return value;
    }

    public Task Remove(string key)
    {
        cache.Remove(key);
        return Task.CompletedTask;
    }
}
