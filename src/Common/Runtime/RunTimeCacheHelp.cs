/*
 * Wraps the ASP.NET runtime cache with string keys. Each insert expires at a fixed 30 minutes
 * after it is made.
 */
using System;
using System.Web;
using System.Web.Caching;

namespace MedicalManage.Common.Runtime
{
    /// <summary>
    /// 运行时缓存（HttpRuntime.Cache），缓存项在设定时间后过期
    /// </summary>
    public static class RunTimeCacheHelp
    {
        private static readonly TimeSpan Expiration = TimeSpan.FromMinutes(30);

        /// <summary>
        /// 取缓存，不存在时为 null
        /// </summary>
        public static object getCache(string key)
        {
            // Also gives null once an item has expired or been evicted, so callers must be ready
            // to rebuild the value.
            return HttpRuntime.Cache.Get(key);
        }

        /// <summary>
        /// 写入缓存
        /// </summary>
        public static void insertCache(string key, object value)
        {
            // The expiry is absolute, so reading an item does not extend it. Inserting again under
            // the same key replaces the item and restarts the 30 minutes. A null value throws, and
            // the cache may evict items earlier when memory is low.
            HttpRuntime.Cache.Insert(key, value, null, DateTime.UtcNow.Add(Expiration), Cache.NoSlidingExpiration);
        }

        /// <summary>
        /// 移除缓存
        /// </summary>
        public static void removeCache(string key)
        {
            HttpRuntime.Cache.Remove(key);
        }
    }
}
