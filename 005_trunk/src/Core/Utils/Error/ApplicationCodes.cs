/*
 * Application codes fill the two-digit first field of an ErrorCode and are the key used to look up
 * its label; 99 marks an unknown source.
 */
namespace TelbeTro.Suite.Core.Utils.Error
{
	public class ApplicationCodes
	{
		#region Applications Codes
		public const int DataAccess = 1;
		public const int Security = 2;
		public const int WorkFlow = 3;
		public const int DocumentStore = 4;
		public const int ContentManager = 5;
		public const int Portal = 6;
		public const int Utils = 7;
		public const int XmlEditor = 8;		
		public const int UNKNOWN = 99;
		#endregion
		public ApplicationCodes()
		{
		}
	}
}
