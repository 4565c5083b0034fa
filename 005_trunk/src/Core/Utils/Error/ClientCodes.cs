/*
 * Client codes fill the three-digit middle field of an ErrorCode, with 0 meaning success and 999
 * an internal error.
 */
namespace TelbeTro.Suite.Core.Utils.Error
{
	public class ClientCodes
	{
		#region Common Codes
		public const int OK = 0;
		#endregion		
		public const int UserLogin = 1;
		public const int XMLValidator = 2;
		public const int INTERNAL_ERROR = 999;
		
		public ClientCodes()
		{
		}
	}
}
