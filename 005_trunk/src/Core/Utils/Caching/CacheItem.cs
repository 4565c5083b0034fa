/*
 * Wraps one cached value with its expiration date and registers itself with the CacheManager
 * during construction, keeping in bValid whether that registration succeeded. A sliding item also
 * keeps its span, and each read of Value moves both its expiration date and its manager bucket
 * forward.
 */
using System;

namespace TelbeTro.Suite.Core.Utils.Caching
{
	internal class CacheItem
	{
		private string key;
		private object value;
		private TimeSpan slidingExpiration;
		private DateTime absoluteExpiration;
		private CacheManager cacheManager;
		private bool bValid;
		
		internal CacheItem(string key, object value, CacheManager cacheManager, DateTime absoluteExpiration)
		{
			this.key = key;
			this.value = value;
			this.cacheManager = cacheManager;
			// TimeSpan.MinValue marks the item as not sliding, which makes the Value getter skip
			// renewal.
			slidingExpiration = TimeSpan.MinValue;
			this.absoluteExpiration = absoluteExpiration;
			bValid = this.cacheManager.Add(this);
		}
		
		internal CacheItem(string key, object value, CacheManager cacheManager, TimeSpan slidingExpiration)
		{
			this.key = key;
			this.value = value;
			this.cacheManager = cacheManager;
			this.slidingExpiration = slidingExpiration;
			// The first expiry is now plus the span, for example five minutes from creation for a
			// five-minute span.
			this.absoluteExpiration = DateTime.Now + slidingExpiration;
			lock(this.cacheManager)
				bValid = this.cacheManager.Add(this);
		}
		
		internal string Key
		{
			get { return key; }
		}
		internal object Value
		{
			get 
			{
				if (slidingExpiration != TimeSpan.MinValue)
				{
					DateTime oldDate;
					lock (cacheManager)
					{
						// The old date is kept so Update can find the bucket the item was filed
						// under before its date moves.
						oldDate = absoluteExpiration;
						absoluteExpiration = DateTime.Now + slidingExpiration;
						cacheManager.Update(this, oldDate);
					}
				}
				return value;
			}
		}
		internal DateTime ExpirationDate
		{
			get { return absoluteExpiration; }
		}
	}
}
