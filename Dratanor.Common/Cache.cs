using System;
using System.Web;
using System.Web.Caching;

namespace Dratanor.Common
{
	/// <summary>
	/// The Cache class provides miscellaneous methods that can be used to facilitate
	/// setting, and retrieving, objects from the System.Web.Caching.Cache.
	/// </summary>
	public sealed class Cache
	{
		private static object syncRoot = new object();

		private static System.Web.HttpRuntime _HttpRuntime;

		private Cache()
		{
		}

		private static System.Web.Caching.Cache _Cache
		{
			get
			{
				// Constructing an HttpRuntime lets HttpRuntime.Cache be used outside a web host,
				// so this must run before every cache access.
				EnsureHttpRuntime();
				return System.Web.HttpRuntime.Cache;
			}
		}

		/// <summary>
		/// Returns an object that is stored in the cache.
		/// </summary>
		/// <param name="cacheKey">Key associated with cachedValue to retrieve.</param>
		public static object GetCache(string cacheKey)
		{
			return _Cache[cacheKey];
		}

		/// <summary>
		/// Inserts a value into the cache.
		/// </summary>
		/// <param name="cacheKey">Key associated with object to insert.</param>
		/// <param name="obj">Object to cache.</param>
		public static void SetCache(string cacheKey, Object obj)
		{
			// Insert replaces any existing entry under the same key rather than failing on a
			// duplicate.
			Cache._Cache.Insert(cacheKey, obj);
		}

		/// <summary>
		/// Inserts a value into the cache.
		/// </summary>
		/// <param name="cacheKey">Key associated with object to insert.</param>
		/// <param name="obj">Object to cache.</param>
		/// <param name="dependency">dependency of cache</param>
		public static void SetCache(string cacheKey, Object obj, CacheDependency dependency)
		{
			Cache._Cache.Insert(cacheKey, obj, dependency);
		}

		/// <summary>
		/// Inserts a value into the cache.
		/// </summary>
		/// <param name="cacheKey">Key associated with object to insert.</param>
		/// <param name="obj">Object to cache.</param>
		/// <param name="dependency">dependency of cache</param>
		/// <param name="absoluteExpiration">absoluteExpiration of cache</param>
		/// <param name="slidingExpiration">slidingExpiration of cache</param>
		public static void SetCache(string cacheKey, Object obj, CacheDependency dependency, DateTime absoluteExpiration, TimeSpan slidingExpiration)
		{
			// The absolute and sliding expirations are passed straight to Insert; the cache does
			// not accept both being set at once.
			Cache._Cache.Insert(cacheKey, obj, dependency, absoluteExpiration, slidingExpiration);
		}

		/// <summary>
		/// Removes the specified item from the cache.
		/// </summary>
		/// <param name="cacheKey">Key associated with object to insert.</param>
		public static object RemoveCache(string cacheKey)
		{
			// Returns the removed object, or null when no entry had that key.
			return Cache._Cache.Remove(cacheKey);
		}

		/// <summary>
		/// Ensures the HttpRuntime exists; this is to allow using the Cache from a windows application.
		/// </summary>
		private static void EnsureHttpRuntime()
		{
			// Checked once without the lock so later calls skip locking; the second check inside
			// the lock keeps two threads from both creating a runtime.
			if (_HttpRuntime == null)
			{
				try
				{
					// The lock is taken on typeof(object), not on syncRoot, so it is shared with
					// any other code in the process that locks the same type object.
					System.Threading.Monitor.Enter(typeof(object));
					if (_HttpRuntime == null)
						_HttpRuntime = new System.Web.HttpRuntime();
				}
				finally
				{
					System.Threading.Monitor.Exit(typeof(object));
				}
			}
		}
	}

}
