/*
 * Internal codes fill the four-digit last field of an ErrorCode, with 0 meaning success and 999 an
 * internal error.
 */
namespace TelbeTro.Suite.Core.Utils.Error
{
	public class InternalCodes
	{
		public const int OK = 0;
		public const int DBConnect = 1;
		public const int XMLValidator = 2;
		public const int INTERNAL_ERROR = 999;

		public InternalCodes()
		{
		}
	}
}
