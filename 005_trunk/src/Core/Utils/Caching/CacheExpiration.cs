/*
 * Empty class with only a default constructor; it holds no state.
 */
namespace TelbeTro.Suite.Core.Utils.Caching
{
	public class CacheExpiration
	{
		public CacheExpiration()
		{
		}
	}
}
