// Stand-in for the ABP framework's typed distributed cache (Volo.Abp.Caching is not served): JSON items
// in a MemoryDistributedCache, keyed per item type and tenant (default: 20 minutes sliding).
using System;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Caching.Distributed;
using Newtonsoft.Json;
using Volo.Abp.MultiTenancy;

namespace Volo.Abp.Caching;

/// <summary>
/// Typed cache over IDistributedCache that serializes items to JSON with Newtonsoft and prefixes
/// each key with the tenant id and the item type's full name.
/// </summary>
public interface IDistributedCache<TCacheItem> where TCacheItem : class
{
    Task<TCacheItem> GetAsync(string key, CancellationToken token = default);

    Task<TCacheItem> GetOrAddAsync(string key, Func<Task<TCacheItem>> factory,
        Func<DistributedCacheEntryOptions> optionsFactory = null, CancellationToken token = default);

    Task SetAsync(string key, TCacheItem value, DistributedCacheEntryOptions options = null, CancellationToken token = default);

    void Remove(string key);
}

public class DistributedCache<TCacheItem> : IDistributedCache<TCacheItem> where TCacheItem : class
{
    private static readonly DistributedCacheEntryOptions DefaultOptions = new() { SlidingExpiration = TimeSpan.FromMinutes(20) };

    private readonly IDistributedCache _cache;
    private readonly ICurrentTenant _currentTenant;

    public DistributedCache(IDistributedCache cache, ICurrentTenant currentTenant)
    {
        _cache = cache;
        _currentTenant = currentTenant;
    }

    protected virtual string NormalizeKey(string key) =>
        $"t:{_currentTenant.Id},c:{typeof(TCacheItem).FullName},k:{key}";

    public async Task<TCacheItem> GetAsync(string key, CancellationToken token = default) =>
        Deserialize(await _cache.GetStringAsync(NormalizeKey(key), token).ConfigureAwait(false));

    public async Task<TCacheItem> GetOrAddAsync(string key, Func<Task<TCacheItem>> factory,
        Func<DistributedCacheEntryOptions> optionsFactory = null, CancellationToken token = default)
    {
        var value = await GetAsync(key, token).ConfigureAwait(false);
        if (value != null)
        {
            return value;
        }
        // No lock is taken between the miss and the set here, so concurrent callers that miss the
        // same key may each run the factory.
        value = await factory().ConfigureAwait(false);
        await SetAsync(key, value, optionsFactory?.Invoke(), token).ConfigureAwait(false);
        return value;
    }

    public Task SetAsync(string key, TCacheItem value, DistributedCacheEntryOptions options = null, CancellationToken token = default) =>
        _cache.SetStringAsync(NormalizeKey(key), JsonConvert.SerializeObject(value), options ?? DefaultOptions, token);

    public void Remove(string key) => _cache.Remove(NormalizeKey(key));

    private static TCacheItem Deserialize(string json) => json == null ? null : JsonConvert.DeserializeObject<TCacheItem>(json);
}
