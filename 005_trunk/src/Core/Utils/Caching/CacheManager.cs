/*
 * Indexes cache items by expiration date. A SortedList maps each date to a Hashtable from key to
 * CacheItem, so items with the same date share one bucket and the earliest date always comes
 * first. Manage removes buckets from the front while their date has passed. Add, Remove and Update
 * keep each item in the bucket for its current ExpirationDate and drop a bucket once it is empty.
 */
using System;
using System.Collections;
namespace TelbeTro.Suite.Core.Utils.Caching
{
	internal class CacheManager
	{
		private SortedList items;
		private bool bCaseInsensitive;

		internal CacheManager(bool bCaseInsensitive)
		{
			this.bCaseInsensitive = bCaseInsensitive;
			items = new SortedList();
		}
		
		/// <summary>
		/// Example: with one bucket a minute in the past and one a minute ahead, only the first
		/// bucket's keys are returned and only that bucket is removed. An empty list means nothing
		/// has expired.
		/// </summary>
		internal ArrayList Manage()
		{
			ArrayList list = new ArrayList();
			
			if (items.Keys.Count > 0) 
			{
				DateTime key = (DateTime) items.GetKeyList()[0];
				while(key <= DateTime.Now)
				{
					Hashtable vals = (Hashtable) items[key];
					foreach (string val in vals.Keys)
					{
						list.Add(val);
					}
					items.Remove(key);
					if (items.Keys.Count == 0)
					{
						break;
					}
					key = (DateTime) items.GetKeyList()[0];
				}
			}
			return list;
		}
		/// <summary>
		/// Returns false if the same key is already in the bucket for this date; the same key under
		/// a different date is accepted.
		/// </summary>
		internal bool Add(CacheItem cacheItem)
		{
			lock (items)
			{
				if (items.ContainsKey(cacheItem.ExpirationDate))
				{
					Hashtable vals = (Hashtable) items[cacheItem.ExpirationDate];
					if (vals.ContainsKey(cacheItem.Key))
						return false;
					vals.Add(cacheItem.Key, cacheItem);
					return true;				
				}
				Hashtable val;
				// A new bucket compares keys with the same case rule as the owning cache, so a
				// lookup by a differently cased key still finds the item.
				if (bCaseInsensitive)
					val = new Hashtable(System.Collections.CaseInsensitiveHashCodeProvider.Default, System.Collections.CaseInsensitiveComparer.Default);
				else
					val = new Hashtable();
				val.Add(cacheItem.Key, cacheItem);
				items.Add(cacheItem.ExpirationDate, val);
				return true;
			}
		}
		/// <summary>
		/// Looks the item up under its current ExpirationDate. Returns false if that date has no
		/// bucket or the key is not in it.
		/// </summary>
		internal bool Remove(CacheItem cacheItem)
		{
			lock (items)
			{
				if (items.ContainsKey(cacheItem.ExpirationDate))
				{
					Hashtable vals = (Hashtable) items[cacheItem.ExpirationDate];
					if (!vals.ContainsKey(cacheItem.Key))
						return false;
					vals.Remove(cacheItem.Key);
					if (vals.Count == 0)
						items.Remove(cacheItem.ExpirationDate);
					return true;
				}
			}
			return false;
		}
		/// <summary>
		/// Moves the item from the oldDate bucket to the bucket for its current date. Returns false
		/// without re-adding it if the item was not filed under oldDate, for example after Manage
		/// has already expired it.
		/// </summary>
		internal bool Update(CacheItem cacheItem, DateTime oldDate)
		{
			lock (items)
			{
				if (items.ContainsKey(oldDate))
				{
					Hashtable vals = (Hashtable) items[oldDate];
					if (!vals.ContainsKey(cacheItem.Key))
						return false;
					vals.Remove(cacheItem.Key);
					if (vals.Count == 0)
						items.Remove(oldDate);
					if (items.ContainsKey(cacheItem.ExpirationDate))
					{
						vals = (Hashtable) items[cacheItem.ExpirationDate];
						// At this point the item has already left its old bucket, so returning
						// false here leaves it in no bucket at all.
						if (vals.ContainsKey(cacheItem.Key))
							return false;
						vals.Add(cacheItem.Key, cacheItem);
						return true;			
					}
					Hashtable val;
					if (bCaseInsensitive)
						val = new Hashtable(System.Collections.CaseInsensitiveHashCodeProvider.Default, System.Collections.CaseInsensitiveComparer.Default);
					else
						val = new Hashtable();

					val.Add(cacheItem.Key, cacheItem);
					items.Add(cacheItem.ExpirationDate, val);
					return true;
				}
			}
			return false;
		}
	}
}
