/*
 * Declares Win32 calls for logging on, duplicating a token and closing handles, and holds an
 * impersonation context and two token handles. UndoImpersonate ends an active impersonation,
 * closes whichever handles are set, and clears the context so that a second call does nothing.
 */
using System;
using System.Runtime.InteropServices;
using System.Security.Permissions;
using System.Security.Principal;

namespace TelbeTro.Suite.Core.Utils.Security
{
	/// <summary>
	/// Summary description for Impersonation.
	/// </summary>
	public class Impersonation
	{
		WindowsImpersonationContext impersonatedUser;
		IntPtr tokenHandle;
		IntPtr dupeTokenHandle;

		[ DllImport("advapi32.dll" , SetLastError=true)]
		public static extern bool LogonUser( 
			String lpszUsername,
			String lpszDomain,
			String lpszPassword,
			int  dwLogonType, 
			int dwLogonProvider,
			ref IntPtr phToken
			);

		[ DllImport("kernel32.dll" , CharSet=CharSet.Auto)]
		public extern static bool CloseHandle( IntPtr handle);
	

		[ DllImport("advapi32.dll" , SetLastError=true, CharSet=CharSet.Auto)]
		public static extern bool DuplicateToken(
			IntPtr ExistingTokenHandle, int
			SECURITY_IMPERSONATION_LEVEL,
			ref IntPtr DuplicateTokenHandle );
		
		public void UndoImpersonate()
		{
			if (impersonatedUser != null)
			{
				impersonatedUser.Undo();
				// IntPtr.Zero marks a handle that was never opened, so it is not passed to
				// CloseHandle.
				if (tokenHandle != IntPtr.Zero)
					CloseHandle(tokenHandle);
				if (dupeTokenHandle != IntPtr.Zero)
					CloseHandle(dupeTokenHandle);
				impersonatedUser = null;
			}
		} 


	}
}
