using System;
using System.Diagnostics;
using System.IO;
using System.Net.Sockets;
using System.Runtime.Remoting;
using System.Threading;
using TelbeTro.Suite.Core.Security.API;
using TelbeTro.Suite.Core.Security.API.Configuration;
using TelbeTro.Suite.Core.Utils.Remoting;
using Xunit;

namespace SiteNote.Tests
{
	// Starts the Security Manager stand-in (unless it already runs) and configures the
	// client channel from the test's config file, as the Remoting HttpModule does from web.config.
	public class SecurityManagerFixture : IDisposable
	{
		private static bool configured;
		private Process process;

		public SecurityManagerFixture()
		{
			// The lock and static flag keep RemotingConfiguration.Configure from running twice in
			// one AppDomain.
			lock (typeof(SecurityManagerFixture))
			{
				if (!configured)
					RemotingConfiguration.Configure(AppDomain.CurrentDomain.SetupInformation.ConfigurationFile, false);
				configured = true;
			}
			if (Answers())
				return;
			string bin = AppDomain.CurrentDomain.BaseDirectory;
			// The name of the folder above the base directory is used as the build configuration
			// part of the executable's path.
			string configuration = new DirectoryInfo(bin).Parent.Name;
			string exe = Path.GetFullPath(Path.Combine(bin, "..", "..", "..", "..", "stubs", "SecurityManager", "bin", configuration, "net48", "SecurityManager.exe"));
			process = Process.Start(new ProcessStartInfo("mono", "\"" + exe + "\"") { UseShellExecute = false, WorkingDirectory = Path.GetDirectoryName(exe) });
			for (int i = 0; i < 100 && !Answers(); i++)
				Thread.Sleep(100);
		}

		/// <summary>
		/// Only checks that a TCP connection is accepted on the port; a refused connection gives
		/// false.
		/// </summary>
		private static bool Answers()
		{
			try
			{
				using (TcpClient client = new TcpClient())
				{
					client.Connect("127.0.0.1", 9081);
					return true;
				}
			}
			catch (SocketException)
			{
				return false;
			}
		}

		public ISecurityManager Manager
		{
			get { return (ISecurityManager)ServiceHelper._GetManager(Settings._ServiceName); }
		}

		public void Dispose()
		{
			if (process != null && !process.HasExited)
				process.Kill();
		}
	}

	[CollectionDefinition("SecurityManager")]
	public class SecurityManagerCollection : ICollectionFixture<SecurityManagerFixture>
	{
	}
}
