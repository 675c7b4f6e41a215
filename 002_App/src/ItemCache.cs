/*
 * Hands out one CacheItem per AppSettings key, creating it on first request and returning that
 * same instance afterwards. All access goes through one lock.
 */
using System;
using System.Collections.Generic;

internal sealed class ItemCache
{
    private Dictionary<AppSettings, CacheItem> cache;
    private object syncRoot = new object();

    public ItemCache()
    {
    }

    internal CacheItem GetOrCreate(AppSettings settings)
    {
        if (settings == null)
        {
            throw new ArgumentNullException();
        }
        lock (this.syncRoot)
        {
            if (this.cache == null)
            {
                this.cache = new Dictionary<AppSettings, CacheItem>();
            }
            // Lookup uses AppSettings equality and hashing, so equal settings share one CacheItem.
            if (!this.cache.TryGetValue(settings, out CacheItem value))
            {
                value = new CacheItem(settings);
                this.cache[settings] = value;
            }
            return value;
        }
    }
}
