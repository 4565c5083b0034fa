/*
 * Stores objects under string keys, each wrapped in a CacheItem that registers itself with a
 * CacheManager that indexes items by expiration time. Every 30 seconds a timer asks the manager
 * for every key whose expiration has passed, then drops those keys from the key table. Reading a
 * sliding item through Get moves its expiry forward by way of CacheItem.Value. Most reads and
 * writes of the key table lock on the table itself.
 */
using System;
using System.Collections;
using System.Timers;
namespace TelbeTro.Suite.Core.Utils.Caching
{
	public class Cache : IEnumerable
	{
		private Hashtable itemsByKey;

		private CacheManager cacheManager;
		private System.Timers.Timer timer;
		public Cache(bool bCaseInsensitive)
		{
			if (bCaseInsensitive)
				itemsByKey = new Hashtable(System.Collections.CaseInsensitiveHashCodeProvider.Default, System.Collections.CaseInsensitiveComparer.Default);
			else
				itemsByKey = new Hashtable();
			
			cacheManager = new CacheManager(bCaseInsensitive);

			timer = new System.Timers.Timer();
			timer.Elapsed += new System.Timers.ElapsedEventHandler(ManageCache);
			// The interval is in milliseconds, so an expired item can stay readable for up to
			// about 30 seconds past its expiration date.
			timer.Interval = 30000;
			timer.Enabled = true;
		}
		private void ManageCache(object sender, System.Timers.ElapsedEventArgs e)
		{
			if (itemsByKey.Count > 0)
			{
				ArrayList list;
				lock (itemsByKey)
				{
					// Manage also deletes the expired date buckets from the manager, so each
					// expired key is handed back only once.
					list = cacheManager.Manage();
					foreach (string key in list)
					{
						System.Console.WriteLine("Removed item : "+key);
						itemsByKey.Remove(key);
					}
				}
			}
		}

		/// <summary>
		/// MinValue for both arguments means no expiry, stored as DateTime.MaxValue. A non-MinValue
		/// absolute date takes priority over the sliding span; otherwise the sliding span is used.
		/// For example, (DateTime.MinValue, five minutes) creates a sliding item that expires five
		/// minutes after its last read. An existing key is replaced, because Remove returns true
		/// and drops the old entry first.
		/// </summary>
		public bool Add(string key, object value,
			DateTime absoluteExpiration,	// Absolute expiration time
			TimeSpan slidingExpiration)		// Relative expiration time
		{
			if (!itemsByKey.ContainsKey(key) || Remove(key))
			{
				CacheItem cacheItem;
				if (absoluteExpiration == DateTime.MinValue &&
					slidingExpiration == TimeSpan.MinValue)
					cacheItem = new CacheItem(key, value, cacheManager, DateTime.MaxValue);
				else if (absoluteExpiration != DateTime.MinValue)
					cacheItem = new CacheItem(key, value, cacheManager, absoluteExpiration);
				else
					cacheItem = new CacheItem(key, value, cacheManager, slidingExpiration);

				lock (itemsByKey)
				{
					// Another thread may add the same key between the first check and this lock.
					// The constructor has already registered the new item with the manager, so it
					// is unregistered here and Add returns false.
					if (itemsByKey.ContainsKey(key))
					{
						cacheManager.Remove(cacheItem);
						return false;
					}
					else
						itemsByKey.Add(key, cacheItem);
				}
				return true;
			}
			return false;
		}
		/// <summary>
		/// Returns true whether or not the key was present, so callers cannot tell a removal from a
		/// miss.
		/// </summary>
		public bool Remove(string key)
		{
			if (itemsByKey.ContainsKey(key))
			{
				CacheItem cacheItem;
				lock (itemsByKey)
				{
					cacheItem = (CacheItem) itemsByKey[key];
					cacheManager.Remove(cacheItem);
					itemsByKey.Remove(key);
					return true;
				}
			}
			return true;
		}
		/// <summary>
		/// A missing key and a stored null value both return null. Reading a sliding item's Value
		/// renews its expiry.
		/// </summary>
		public object Get(string key)
		{
			if (itemsByKey.ContainsKey(key))
			{
				CacheItem cacheItem;
				lock (itemsByKey)
				{
					cacheItem = (CacheItem) itemsByKey[key];
					return cacheItem == null ? null : cacheItem.Value;
				}
			}
			return null;
		}
		/// <summary>
		/// Enumerates a snapshot of the CacheItem wrappers rather than the stored values, so later
		/// changes to the cache do not affect it.
		/// </summary>
		public IEnumerator GetEnumerator()
		{
			lock (itemsByKey)
				return new ArrayList(itemsByKey.Values).GetEnumerator();
		}
		public bool ContainsKey(string key)
		{
			return itemsByKey.ContainsKey(key);
		}
		/// <summary>
		/// Each key gets a leading comma, so keys "a" and "b" give ",a,b" and an empty cache gives
		/// an empty string.
		/// </summary>
		public string Allkey()
		{
			string s="";
			lock (itemsByKey)
				foreach(string key in itemsByKey.Keys) 
				{
					s += "," +key;
				}
			
			return s ;
		}		
	}
}
